/*
 * Provides a picker over three connector sub-types: UK, NonCompliance and Compliance. Refresh
 * enables it only when the selected test configuration has an MF connector and then selects the
 * entry matching that configuration's sub-type.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
	public class ConnectorSubTypePickerViewModel : PickerViewModel<ConnectorSubTypeViewModel>
	{
		public ConnectorSubTypePickerViewModel() : base(CreateViewModels())
		{
		}

		private static List<ConnectorSubTypeViewModel> CreateViewModels()
		{
			return new List<ConnectorSubTypeViewModel>
			{
				new ConnectorSubTypeViewModel(ConnectorSubType.UK),
				new ConnectorSubTypeViewModel(ConnectorSubType.NonCompliance),
				new ConnectorSubTypeViewModel(ConnectorSubType.Compliance),
			};
		}

		public override void Refresh(TestConfigurationsBase testConfigurations)
		{
			var testConfig = testConfigurations.SelectedTestConfig;
			// With no selection the picker is disabled and its selected index is left unchanged.
			IsEnabled = testConfig != null && testConfigurations.SelectedTestConfig.Connector.IsMf();
			if (testConfig == null)
				return;
			// FindIndex gives -1 when no entry has the configuration's sub-type.
			SelectedIndex = ViewModels.FindIndex(x => x.ConnectorSub == testConfig.ConnectorSub);
		}
	}
}
