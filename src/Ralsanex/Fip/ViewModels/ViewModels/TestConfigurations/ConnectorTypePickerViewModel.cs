/*
 * Provides a picker over four fixed connector types: SF, APC, MTP and MTPndMM. Refresh keeps only
 * the entries backed by some test configuration, subject to MF compatibility. It then selects the
 * entry whose connector matches the selected configuration's connector once both are normalised
 * with AsMfOneType.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class ConnectorTypePickerViewModel : PickerViewModel<ConnectorTypeViewModel>
    {
        public ConnectorTypePickerViewModel() : base(CreateViewModels())
        {
        }

        public override void Refresh(TestConfigurationsBase testConfigurations)
        {
            var selectedTestConfig = testConfigurations.SelectedTestConfig;
            // Without a selection the picker is disabled and left unfiltered.
            if (selectedTestConfig == null)
            {
                IsEnabled = false;
                return;
            }

            // The first delegate decides which entries stay; the second picks the selected index
            // within the filtered list.
            Filter(x =>
            {
                switch (x.Connector)
                {
                    case ConnectorType.SF:
                        return testConfigurations.TestConfigs.Any(y => y.Connector == ConnectorType.SF);
                    case ConnectorType.APC:
                        return testConfigurations.TestConfigs.Any(y => y.Connector == ConnectorType.APC);
                    default:
                        // Reached here by MTP and MTPndMM; no MF compatibility hides both
                        // regardless of the configurations.
                        if (testConfigurations.MfCompatibility == MfCompatibility.None)
                            return false;

                        if (x.Connector == ConnectorType.MTPndMM)
                            return testConfigurations.TestConfigs.Any(y => y.Connector == ConnectorType.MTPndMM);

                        // The MTP entry stays when any configuration's connector passes IsMf.
                        return testConfigurations.TestConfigs.Any(y => y.Connector.IsMf());
                }
            }, list =>
            {
                // Both sides are compared in AsMfOneType form, so different MF variants can select
                // the same entry. With no match, item is null and IndexOf gives -1.
                var item = list.FirstOrDefault(x => x.Connector.AsMfOneType () == selectedTestConfig.Connector.AsMfOneType());
                return list.IndexOf(item);
            });
        }

        private static List<ConnectorTypeViewModel> CreateViewModels()
        {
            return new List<ConnectorTypeViewModel>
            {
                new ConnectorTypeViewModel(ConnectorType.SF),
                new ConnectorTypeViewModel(ConnectorType.APC),
                new ConnectorTypeViewModel(ConnectorType.MTP),
                new ConnectorTypeViewModel(ConnectorType.MTPndMM),
            };
        }
    }
}
