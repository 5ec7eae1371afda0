using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Results;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.Tests;

namespace Ralsanex.Fip.ViewModels.ViewModels
{
	/// <summary>
	/// View model of the detailed result page: inspection result of the selected fiber, polarity and continuity
	/// results of the connector, and the test configuration they were graded against.
	/// </summary>
	public class ResultViewModel : CurrentFiberObserver
	{
		public static readonly string PropertySelectedIndex = "SelectedIndex";

		public ResultViewModel(IMeasureInfo measureInfo) : base(measureInfo)
		{
		}

		/// <summary>
		/// Gets the index of the selected fiber of the connector.
		/// </summary>
		public int SelectedIndex
		{
			// Not stored. The SelectedIndex notification is raised from
			// MeasureInfoOnPropertyChanged when the selected fiber index changes.
			get { return MeasureInfo.Connector.SelectedFiberIndex; }
		}

		/// <summary>
		/// Gets a value indicating whether the inspection (end-face) result is shown.
		/// </summary>
		public bool DisplayInspection
		{
			get
			{
				var testConfig = GetTestConfig();
				// Inspection is hidden only for a three-capture configuration with inspection
				// turned off. No configuration, or a single-capture one, shows it.
				return testConfig == null || !testConfig.Connector.IsThreeCapture() || testConfig.InspectionAnalysis;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the polarity result is shown.
		/// </summary>
		public bool DisplayPolarity
		{
			get
			{
				var testConfig = GetTestConfig();
				// Unlike inspection, polarity and continuity need a three-capture configuration
				// with the analysis turned on.
				return testConfig != null && testConfig.Connector.IsThreeCapture() && testConfig.PolarityAnalysis;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the continuity result is shown.
		/// </summary>
		public bool DisplayContinuity
		{
			get
			{
				var testConfig = GetTestConfig();
				return testConfig != null && testConfig.Connector.IsThreeCapture() && testConfig.ContinuityAnalysis;
			}
		}

		/// <summary>
		/// Gets the continuity result: pass, or fail with the numbers of the fibers without continuity.
		/// </summary>
		public string GetContinuity
		{
			get
			{
				var failedFibers = GetFibersWithoutContinuity();
				if (failedFibers.Count == 0)
				{
					return FipResources.Get("Pass");
				}

				// Example: fibers 3 and 7 without continuity give the localized Fail text followed
				// by ": 3, 7".
				return FipResources.Get("Fail") + ": " + string.Join(", ", failedFibers.Select(x => x.FiberNumber));
			}
		}

		/// <summary>
		/// Gets a value indicating whether every fiber has continuity.
		/// </summary>
		public bool IsContinuityPass
		{
			get { return GetFibersWithoutContinuity().Count == 0; }
		}

		/// <summary>
		/// Gets a value indicating whether the multi-fiber connector (to select a fiber) is shown.
		/// </summary>
		public bool DisplayConnector()
		{
			var testConfig = GetTestConfig();
			return testConfig != null && testConfig.Connector.IsMf();
		}

		/// <summary>
		/// Gets the inspection result of the selected fiber, or null when it has none.
		/// </summary>
		public MeasureResult GetResult()
		{
			return CurrentFiber == null ? null : CurrentFiber.MeasureResult;
		}

		/// <summary>
		/// Gets the test configuration of the measure.
		/// </summary>
		public ITestConfig GetTestConfig()
		{
			return MeasureInfo.Connector.TestConfig;
		}

		/// <summary>
		/// Gets the polarity found and the polarity expected, as text.
		/// </summary>
		public string GetPolarityResults()
		{
			return MeasureInfo.Connector.GetPolarityResults();
		}

		/// <summary>
		/// Gets whether the polarity found is the one expected; null when no polarity is expected.
		/// </summary>
		public bool? GetPolarityPassFailResult()
		{
			var connector = MeasureInfo.Connector;
			// Polarity.None means nothing is expected, so there is no pass or fail to report.
			if (connector.PolarityExpected == Polarity.None)
			{
				return null;
			}

			return connector.Polarity == connector.PolarityExpected;
		}

		/// <summary>
		/// Changes of the current fiber raise nothing here.
		/// </summary>
		protected override void CurrentFiberOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected override void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Base handling runs first; the selected-index notification is then added.
			base.MeasureInfoOnPropertyChanged(sender, e);

			if (e.PropertyName == MeasureInfoBase.PropertySelectedFiberIndex)
			{
				OnPropertyChanged(PropertySelectedIndex);
			}
		}

		private List<MpoFiber> GetFibersWithoutContinuity()
		{
			var fibers = MeasureInfo.Connector.Fibers;
			// No fiber list counts as no failures, so continuity reads as pass. Only Fail results
			// count; any other result is not listed.
			if (fibers == null)
			{
				return new List<MpoFiber>();
			}

			return fibers.Where(x => x.ContinuityResult == Continuity.Fail).ToList();
		}
	}
}
