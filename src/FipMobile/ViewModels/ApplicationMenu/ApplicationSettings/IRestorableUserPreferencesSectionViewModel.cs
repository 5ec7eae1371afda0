namespace FipMobile.ViewModels.ApplicationMenu.ApplicationSettings
{
    /// <summary>
    /// A section of the settings that can be restored to the factory settings.
    /// </summary>
    public interface IRestorableUserPreferencesSectionViewModel
    {
        /// <summary>
        /// Puts every value of the section back to its factory setting.
        /// </summary>
        void RestoreToFactorySettings();
    }
}
