/*
 * Supplies the fiber arrangement picker with a fixed list of eleven arrangement items and, on each
 * Refresh, enables or disables it and narrows the list from the selected test configuration. The
 * item list is built once in the constructor and handed to the base picker. Refresh only sets
 * IsEnabled and passes a predicate and an index selector to the base Filter, so the items
 * themselves never change.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// View model for the Fiber Arrangement picker
    /// </summary>
    public class FiberArrangementPickerViewModel : PickerViewModel<FiberArrangementViewModel>
    {
        public FiberArrangementPickerViewModel()
            : base(CreateViewModels())
        {
        }

        public override void Refresh(TestConfigurationsBase testConfigurations)
        {
            var selectedTestConfig = testConfigurations.SelectedTestConfig;

            // A missing selection, or a connector for which IsMf() is false, disables the picker
            // and returns before Filter, leaving the previous filter in place.
            if (selectedTestConfig == null || selectedTestConfig.Connector.IsMf() == false)
            {
                IsEnabled = false;
                return;
            }

            IsEnabled = true;

            // For the Mdc sub type every arrangement stays, and the selector picks the item
            // matching the configuration's FiberArrangement; if none matches, FirstOrDefault
            // yields null and IndexOf returns -1.
            if (selectedTestConfig.ConnectorSub == ConnectorSubType.Mdc)
            {
                Filter(
                    x => true,
                    list =>
                    {
                        var itemToSelect = list.FirstOrDefault(x => x.Arrangement == selectedTestConfig.FiberArrangement);
                        return list.IndexOf(itemToSelect);
                    });
            }
            else
            {
                // Any other sub type keeps only the MTRJ item and passes no index selector.
                Filter(
                    x => x.Arrangement == FiberArrangement.MTRJ,
                    null);
            }
        }

        private static List<FiberArrangementViewModel> CreateViewModels()
        {
            return new List<FiberArrangementViewModel>
            {
                new FiberArrangementViewModel(FiberArrangement.SingleFiber),
                new FiberArrangementViewModel(FiberArrangement.Simplex),
                new FiberArrangementViewModel(FiberArrangement.Zipcord),
                new FiberArrangementViewModel(FiberArrangement.LCDuplex),
                new FiberArrangementViewModel(FiberArrangement.MTRJ),
                new FiberArrangementViewModel(FiberArrangement.MPO),
                new FiberArrangementViewModel(FiberArrangement.MPO12),
                new FiberArrangementViewModel(FiberArrangement.MTP),
                new FiberArrangementViewModel(FiberArrangement.MTPUPC),
                new FiberArrangementViewModel(FiberArrangement.MDCUPC),
                new FiberArrangementViewModel(FiberArrangement.CustomPolyMtp)
            };
        }
    }
}
