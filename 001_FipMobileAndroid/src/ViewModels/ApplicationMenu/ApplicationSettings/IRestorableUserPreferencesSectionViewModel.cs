namespace FipMobile.ViewModels.ApplicationMenu.ApplicationSettings
{
    /// <summary>
    /// A settings section that can put its preferences back to the factory values.
    /// </summary>
    public interface IRestorableUserPreferencesSectionViewModel
    {
        void RestoreToFactorySettings();
    }
}
