/*
 * Lists the test configurations that match one analysis filter of connector, fiber mode and
 * polish, and supports editing, hiding and removal. Filtering has two stages. The connector stage
 * builds and caches items for every configuration in the connector's family, user-imported ones
 * first, and the mode and polish stage narrows that cache, dropping hidden items unless editing.
 * The current filter lives in _filter and ForceFilterRefresh rebuilds from it. IsDirty records
 * that a show, hide or removal happened, and a snapshot taken when editing starts lets each filter
 * pass report a hide to the analytics tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class TestConfigurationFilteredListViewModel : TestConfigurationListViewModel
    {
        public static readonly string IsEditingPropertyName = "IsEditing";
        private readonly TestConfigurationsBase _testConfigurations;
        private readonly HideOrRemoveTestConfigCommand _hideOrRemoveCommand;
        private readonly IAnalyticsTracker analyticalTracker;
        /// <summary>
        /// Last result of the mode and polish stage.
        /// </summary>
        private List<TestConfigViewModel2> _connectorFilteredTestConfigurations;
        /// <summary>
        /// Connector-stage cache that the mode and polish stage narrows; rebuilt when the connector
        /// changes or a refresh is forced.
        /// </summary>
        private List<TestConfigViewModel2> _connectorTestConfigurations;
        private AnalysisConfigurationModel _filter;
        private bool _isEditing;
        /// <summary>
        /// Copy of the list taken when editing starts, compared after each filter pass to detect
        /// built-in items that disappeared.
        /// </summary>
        private List<TestConfigViewModel2> previousConfigList = new List<TestConfigViewModel2>();

        public TestConfigurationFilteredListViewModel(
            TestConfigurationsBase testConfigurations,
            AnalysisConfigurationModel filter,
            IUserMessageHandler userMessageHandler,
            IAnalyticsTracker analyticsTracker)
            : base(testConfigurations)
        {
            _testConfigurations = testConfigurations;
            _filter = filter;
            _hideOrRemoveCommand = new HideOrRemoveTestConfigCommand(userMessageHandler, Remove, analyticsTracker);
            analyticalTracker = analyticsTracker;

            // CanEdit is read once here, so IsEditable does not follow later changes to the model.
            IsEditable = testConfigurations.CanEdit;
            IsDirty = false;
        }

        public bool IsDirty { get; private set; }

        public bool IsEditable { get; private set; }

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                // The snapshot is retaken on every assignment of true, even if editing is already
                // on, and before the property changes.
                if (value)
                {
                    this.previousConfigList.Clear();
                    foreach (var testConfig in this.TestConfigurationsList)
                    {
                        this.previousConfigList.Add(testConfig);
                    }
                }

                if (this.ChangeProperty(IsEditingPropertyName, value, ref _isEditing))
                {
                    // Re-filters without marking dirty, so hidden items appear when editing starts
                    // and drop out when it ends.
                    ForceFilterRefresh(false);
                }
                
            }
           
        }

        protected override List<TestConfigViewModel2> CreateTestConfigurations()
        {
            // Forced, so the connector stage always runs for this call.
            return Filter(_filter, true);
        }

        protected override TestConfigViewModel2 CreateViewModel(ITestConfig testConfig)
        {
            return base.CreateViewModel(testConfig);
        }

        public void ForceFilterRefresh()
        {
            ForceFilterRefresh(true);
        }

        public void ForceFilterRefresh(bool setDirty)
        {
            // Always forced, so the connector cache is rebuilt with new items for the current
            // filter.
            FilterAndRefresh(_filter, true);

            if (setDirty)
            {
                IsDirty = true;
            }
        }
        

        public void Filter(AnalysisConfigurationModel filter)
        {
            // Not forced: an equal filter returns the current list, a changed connector rebuilds
            // the cache, and a changed mode or polish only re-narrows.
            FilterAndRefresh(filter, false);
        }
        private void FilterAndRefresh(AnalysisConfigurationModel filter, bool forceRefresh)
        {
            TestConfigurationsList = Filter(filter, forceRefresh);
            // Runs after every filter pass, so a hide is reported once the hidden item is missing
            // from the list.
            CheckHiddenChange();
        }

        private void CheckHiddenChange()
        {
            foreach (var testConfig in this.previousConfigList)
            {
                // Fires at most once per pass, on the first built-in item in the snapshot missing
                // from the new list; user-imported items are skipped. The snapshot is not cleared
                // here, so later passes can fire again.
                if (!testConfig.IsUserImported && !TestConfigurationsList.Any(testcfg => testcfg.Key == testConfig.Key))
                {
                    this.analyticalTracker.TrackEvent("OnHideTestConfiguration");
                    break;
                }
            }
        }

        private List<TestConfigViewModel2> Filter(AnalysisConfigurationModel filter, bool forceRefresh)
        {
            // Equality comes from AnalysisConfigurationModel.Equals; an equal filter returns the
            // existing list and leaves the caches untouched.
            if (!forceRefresh && _filter.Equals(filter))
            {
                return TestConfigurationsList;
            }

            // Computed before _filter is overwritten, because it compares the old connector with
            // the new one.
            var connectorFilterChanged = _filter.Connector != filter.Connector || forceRefresh;

            _filter = filter;

            // The null check builds the cache on a non-forced first run, even when the connector
            // is unchanged.
            if (connectorFilterChanged || _connectorTestConfigurations == null)
            {
                _connectorFilteredTestConfigurations = null;
                _connectorTestConfigurations = new List<TestConfigViewModel2>();

                // Connectors are matched by AsMfOneType family. OrderByDescending on UserImported
                // puts imported configurations (true) before built-in ones and keeps source order
                // within each group.
                var filteredTestConfigs = AllTestConfigurations.Where(x => x.Connector.AsMfOneType() == filter.Connector.AsMfOneType()).OrderByDescending(x => x.UserImported);

                foreach (var testConfig in filteredTestConfigs)
                {
                    _connectorTestConfigurations.Add(CreateViewModel(testConfig));
                }
            }

            // _filter now equals the argument, so its mode and polish drive the second stage.
            return FilterTestConfig(_filter.Mode, _filter.Polish);
        }

        private List<TestConfigViewModel2> FilterTestConfig(FiberType fiberType, PolishingType polishingType)
        {
            // Hidden items pass only while editing. The polish test compares only whether each
            // side is APC, since it parses as (x.Polish == Apc) == (polishingType == Apc). With a
            // non-APC filter, every non-APC item passes whatever its exact polish.
            _connectorFilteredTestConfigurations =
                _connectorTestConfigurations.Where(x =>
                    !(x.IsHidden && IsEditing == false) &&
                    x.FiberMode == fiberType &&
                    x.Polish == PolishingType.Apc == (polishingType == PolishingType.Apc))
                    .ToList();

            return _connectorFilteredTestConfigurations;
        }

        public void ShowAt(int index)
        {
            Show(TestConfigurationsList.ElementAt(index));
        }

        public void Show(TestConfigViewModel2 testConfig)
        {
            // The selected item can be neither shown nor hidden.
            if (testConfig.IsSelected)
            {
                return;
            }

            // Unhiding marks the list dirty but does not re-filter; the item reappears on the next
            // filter pass.
            testConfig.IsHidden = false;

            IsDirty = true;
        }

        public void HideOrRemoveAt(int index)
        {
            HideOrRemove(TestConfigurationsList.ElementAt(index));
        }

        public void HideOrRemove(TestConfigViewModel2 testConfig)
        {
            // IsDirty is set right after Execute returns, even when the command refuses a selected
            // item or the confirmation is still unanswered.
            _hideOrRemoveCommand.Execute(testConfig);
            IsDirty = true;
        }

        private void Remove(TestConfigViewModel2 testConfig)
        {
            // Removes by Key from the model and marks dirty; user-imported items are then filtered
            // out of the list by a refresh.
            _testConfigurations.Remove(testConfig.Key);
            IsDirty = true;

            if (testConfig.IsUserImported)
            {
                // Refresh to remove the model from the list
                ForceFilterRefresh(false);
            }
        }

        /// <summary>
        /// Command holding the hide-or-remove rule, with the removal itself handed back to the
        /// list's Remove through the callback.
        /// </summary>
        private class HideOrRemoveTestConfigCommand : DelegateCommand
        {
            private readonly IUserMessageHandler _userMessageHandler;
            private readonly Action<TestConfigViewModel2> _removeAction;
            private readonly IAnalyticsTracker analyticsTracker;

            public HideOrRemoveTestConfigCommand(IUserMessageHandler userMessageHandler, Action<TestConfigViewModel2> removeAction, IAnalyticsTracker analyticsTracker)
            {
                _userMessageHandler = userMessageHandler;
                _removeAction = removeAction;
                this.analyticsTracker = analyticsTracker;
            }

            public override bool CanExecute(object parameter)
            {
                // A parameter that is not a TestConfigViewModel2, or that is the selected item, is
                // refused.
                return parameter is TestConfigViewModel2 testConfig && !testConfig.IsSelected;
            }

            public override void Execute(object parameter)
            {
                if (!CanExecute(parameter))
                {
                    return;
                }

                var viewModel = (TestConfigViewModel2)parameter;

                // User-imported items go to the remove callback only on a Yes to the confirmation;
                // built-in items are flagged hidden at once and drop from the list on the next
                // filter pass.
                if (viewModel.IsUserImported)
                {
                    _userMessageHandler.SetMessage(
                        UserMessageType.DeleteTestConfigConfirmation,
                        answer =>
                        {
                            if (answer == MessageType.Yes)
                            {
                                _removeAction(viewModel);
                            }
                        });
                }
                else
                {
                    viewModel.IsHidden = true;
                }
            }
        }
    }
}
