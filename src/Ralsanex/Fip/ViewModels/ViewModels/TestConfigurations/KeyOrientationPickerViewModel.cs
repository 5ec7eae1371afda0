/*
 * Two-item picker for key orientation, with true at index 0 and false at index 1. It is enabled
 * only when a configuration is selected and that configuration's connector passes IsMf. Only then
 * does its selection mirror the model's SelectedKeyOrientation flag.
 */
using System.Collections.Generic;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// View model for the Key Orientation picker
    /// </summary>
    public class KeyOrientationPickerViewModel : PickerViewModel<KeyOrientationViewModel>
    {
        public KeyOrientationPickerViewModel()
            : base(CreateViewModels())
        {
        }

        public override void Refresh(Ralsanex.Fip.Models.Tests.TestConfigurationsBase testConfigurations)
        {
            IsEnabled = testConfigurations.SelectedTestConfig != null &&
                        Ralsanex.Fip.Extensions.MeasureExtensions.IsMf(testConfigurations.SelectedTestConfig.Connector);

            if (IsEnabled)
            {
                // The index follows the item order built in CreateViewModels, so true maps to 0
                // and false to 1.
                SelectedIndex = testConfigurations.SelectedKeyOrientation ? 0 : 1;
            }
        }

        private static List<KeyOrientationViewModel> CreateViewModels()
        {
            return new List<KeyOrientationViewModel>
            {
                new KeyOrientationViewModel(true),
                new KeyOrientationViewModel(false)
            };
        }
    }
}
