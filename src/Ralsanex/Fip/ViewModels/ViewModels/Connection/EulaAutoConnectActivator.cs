/*
 * Decides whether auto-connect is allowed. It is allowed only when the EULA is approved and the
 * preferred auto-connect type is not off. The decision is recomputed whenever either view model
 * raises a change for those two properties.
 */
using System.ComponentModel;
using Ralsanex.Fip.ViewModels.ViewModels.UserPreferences;

namespace Ralsanex.Fip.ViewModels.ViewModels.Connection
{
    public class EulaAutoConnectActivator : Ralsanex.Fip.Models.Fip.AutoConnectActivator
    {
        private readonly EulaViewModel _eulaViewModel;

        private readonly UserPreferencesViewModel _userPreferencesViewModel;

        /// <summary>
        /// The base starts from the approval state alone. The constructor's refresh then applies
        /// the full rule, so an off preference is respected from the start.
        /// </summary>
        public EulaAutoConnectActivator(EulaViewModel eulaViewModel, UserPreferencesViewModel userPreferencesViewModel) :
            base(eulaViewModel.Approved)
        {
            _eulaViewModel = eulaViewModel;
            _eulaViewModel.PropertyChanged += EulaViewModelOnPropertyChanged;

            _userPreferencesViewModel = userPreferencesViewModel;
            _userPreferencesViewModel.PropertyChanged += UserPreferencesViewModelOnPropertyChanged;
            RefreshCanAutoConnect();
        }

        private void UserPreferencesViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == UserPreferencesViewModel.PropertyAutoConnectType)
            {
                RefreshCanAutoConnect();
            }
        }

        private void EulaViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == EulaViewModel.PropertyApproved)
            {
                RefreshCanAutoConnect();
            }
        }

        private void RefreshCanAutoConnect()
        {
            if (!_eulaViewModel.Approved)
            {
                CanAutoConnect = false;
            }
            else
            {
                // The preference is held as an int, so the enum value is cast for the comparison.
                CanAutoConnect = _userPreferencesViewModel.AutoConnectType != (int)Ralsanex.Fip.Models.UserPreferences.AutoConnectType.OFF;
            }
        }
    }
}
