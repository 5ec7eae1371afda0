/*
 * Drives the fiber type picker from four fixed items. On Refresh, an item stays only if some test
 * configuration with the selected configuration's connector maps to that item's fiber type through
 * ToUiFiberType of its mode and polish. The selected configuration's own mapped type decides which
 * item is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// View model for the Fiber Type picker
    /// </summary>
    public class FiberTypePickerViewModel : PickerViewModel<FiberTypeViewModel>
    {
        public FiberTypePickerViewModel()
            : base(CreateViewModels())
        {
        }

        public override void Refresh(TestConfigurationsBase testConfigurations)
        {
            var selectedTestConfig = testConfigurations.SelectedTestConfig;

            // With no selected configuration the picker is only disabled and Filter is not called.
            if (selectedTestConfig == null)
            {
                IsEnabled = false;
                return;
            }

            // All four arms run the same Any query with a different target type, and a UiFiberType
            // outside these four throws. For example, the MultiModeAPC item survives only if a
            // configuration on the same connector maps to MultiModeAPC.
            Filter(
                x => x.FiberType switch
                {
                    UiFiberType.SingleMode => testConfigurations.TestConfigs.Any(y => y.Mode.ToUiFiberType(y.Polish) == UiFiberType.SingleMode && y.Connector == selectedTestConfig.Connector),
                    UiFiberType.SingleModeAPC => testConfigurations.TestConfigs.Any(y => y.Mode.ToUiFiberType(y.Polish) == UiFiberType.SingleModeAPC && y.Connector == selectedTestConfig.Connector),
                    UiFiberType.MultiModeAPC => testConfigurations.TestConfigs.Any(y => y.Mode.ToUiFiberType(y.Polish) == UiFiberType.MultiModeAPC && y.Connector == selectedTestConfig.Connector),
                    UiFiberType.MultiMode => testConfigurations.TestConfigs.Any(y => y.Mode.ToUiFiberType(y.Polish) == UiFiberType.MultiMode && y.Connector == selectedTestConfig.Connector),
                    _ => throw new Exception("FiberType"),
                },
                list =>
                {
                    // The selected configuration's mode and polish are mapped the same way as in
                    // the predicate. If no item in the list has that type, FirstOrDefault gives
                    // null and IndexOf returns -1.
                    var itemToSelect = list.FirstOrDefault(x => x.FiberType == selectedTestConfig.Mode.ToUiFiberType(selectedTestConfig.Polish));
                    return list.IndexOf(itemToSelect);
                });
        }

        private static List<FiberTypeViewModel> CreateViewModels()
        {
            return new List<FiberTypeViewModel>
            {
                new FiberTypeViewModel(UiFiberType.SingleMode),
                new FiberTypeViewModel(UiFiberType.SingleModeAPC),
                new FiberTypeViewModel(UiFiberType.MultiMode),
                new FiberTypeViewModel(UiFiberType.MultiModeAPC)
            };
        }
    }
}
