/*
 * A tip picker with three fixed entries: Flat, PC1550 and PC1250. Refresh enables it only when the
 * selected config is single-fiber. It selects the entry matching the config's tip for Pc polish,
 * and entry 0 (Flat) for any other polish.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class TipPickerViewModel : PickerViewModel<TipViewModel>
    {
        public TipPickerViewModel() : base(CreateViewModels())
        {
        }

        public override void Refresh(TestConfigurationsBase testConfigurations)
        {
            var selectedTestConfig = testConfigurations.SelectedTestConfig;
            if (selectedTestConfig == null)
            {
                // With no selected config, the picker is disabled and SelectedIndex is left as it
                // was.
                IsEnabled = false;
                return;
            }
            IsEnabled = selectedTestConfig.Connector.IsSf();
            // Example: with Pc polish and tip PC1250, the index is 2; with any other polish, it is
            // 0 (Flat). A tip that is not in the list makes FindIndex return -1.
            SelectedIndex = (selectedTestConfig.Polish == PolishingType.Pc) ? ViewModels.FindIndex(x=>x.Tip == selectedTestConfig.Tip) : 0;
        }

        private static List<TipViewModel> CreateViewModels()
        {
            // The order here fixes the indexes that Refresh computes.
            return new List<TipViewModel>()
                       {
                        new TipViewModel(Tip.Flat),
                        new TipViewModel(Tip.PC1550),
                        new TipViewModel(Tip.PC1250) 

                       };
        }
    }

    public class TipViewModel: PickerItem
    {
        public Tip Tip { get; private set; }
        internal TipViewModel(Tip tip)
        {
            Tip = tip;
        }

        public override string ToString()
        {
            return Tip.AsString();
        }

        public override object GetValue()
        {
            return Tip;
        }
    }
}
