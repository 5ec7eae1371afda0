/*
 * Keeps the test configuration picker in step with a TestConfigurationsBase. Each Refresh rebuilds
 * the item list from TestConfigs, reusing one cached TestConfigViewModel per configuration, marks
 * the selected one, and filters by connector family and fiber type. Hiding sets a flag on the
 * item, but user-imported configurations are deleted from the model after the user confirms. The
 * parameterless Refresh and IsEditable need the model stored by Refresh(TestConfigurationsBase).
 * Changing the selection writes the chosen configuration back to the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// View model for the TestConfigs picker
    /// </summary>
    public class TestConfigPickerViewModel : PickerViewModel<TestConfigViewModel>
    {
        public static readonly string IsEditingPropertyName = "IsEditing";
        private readonly IUserMessageHandler _userMessageViewModel;
        /// <summary>
        /// Keyed by the model object so an item, with its hidden and highlighted state, survives
        /// repeated refreshes; this class only ever adds entries.
        /// </summary>
        private readonly Dictionary<ITestConfig, TestConfigViewModel> _viewModels;
        private bool _isEditing;
        private TestConfigurationsBase _testConfigurations;

        public TestConfigPickerViewModel(IUserMessageHandler userMessageViewModel)
        {
            _userMessageViewModel = userMessageViewModel;
            _viewModels = new Dictionary<ITestConfig, TestConfigViewModel>();
        }

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                // Refresh runs only when ChangeProperty reports an actual change of value.
                if (this.ChangeProperty(IsEditingPropertyName, value, ref _isEditing))
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Reads the stored model directly, so it needs a prior call to
        /// Refresh(TestConfigurationsBase).
        /// </summary>
        public bool IsEditable => _testConfigurations.CanEdit;

        public void Highlight(Tip tip)
        {
            if (_testConfigurations == null)
            {
                return;
            }

            // Every item is re-evaluated, so items that no longer fit the tip lose their
            // highlight.
            foreach (var testConfig in ViewModels)
            {
                testConfig.IsHighlighted = testConfig.IsTipCompliant(tip);
            }
        }

        public void ShowAt(int index)
        {
            Show(ViewModels.ElementAt(index));
        }

        public void Show(TestConfigViewModel testConfig)
        {
            // The selected item is never changed by Show, nor by HideOrRemove below.
            if (testConfig.IsSelected)
            {
                return;
            }

            testConfig.IsHidden = false;
        }

        public void HideOrRemoveAt(int index)
        {
            HideOrRemove(ViewModels.ElementAt(index));
        }

        public void HideOrRemove(TestConfigViewModel testConfig)
        {
            if (testConfig.IsSelected)
            {
                return;
            }

            // A user-imported configuration is removed from the model only on a Yes to the delete
            // confirmation; any other answer leaves it. Other configurations are just flagged
            // hidden.
            if (testConfig.IsUserImported)
            {
                _userMessageViewModel.SetMessage(
                    UserMessageType.DeleteTestConfigConfirmation,
                    answer =>
                    {
                        if (answer == MessageType.Yes)
                        {
                            _testConfigurations.Remove(testConfig.TestConfig);
                        }
                    });
            }
            else
            {
                testConfig.IsHidden = true;
            }
        }

        public override void Refresh(TestConfigurationsBase testConfigurations)
        {
            _testConfigurations = testConfigurations;
            Refresh();
        }

        private void Refresh()
        {
            if (_testConfigurations == null)
            {
                return;
            }


            var testConfigList = new List<TestConfigViewModel>();

            // A cached item is reused when one exists, so its flags carry over between refreshes.
            foreach (var testConfig in _testConfigurations.TestConfigs)
            {
                if (!_viewModels.ContainsKey(testConfig))
                {
                    _viewModels[testConfig] = new TestConfigViewModel(testConfig);
                }

                var vm = _viewModels[testConfig];

                if (_testConfigurations.SelectedTestConfig != null)
                {
                    // Selection is compared by Key, not by reference, so a different object with
                    // the same key is still marked selected.
                    vm.IsSelected = _testConfigurations.SelectedTestConfig.Key == vm.TestConfig.Key;
                }
                else
                {
                    vm.IsSelected = false;
                }

                testConfigList.Add(vm);
            }

            ViewModelsList = testConfigList;

            // Without a selection the list defaults to LC connectors and no index selector is
            // given.
            var filter = new Func<TestConfigViewModel, bool>(x => EditionFilter(x, y => y.Connector == ConnectorType.Lc));
            Func<List<TestConfigViewModel>, int> index = null;

            if (_testConfigurations.SelectedTestConfig != null)
            {
                // With a selection, an item must share its connector family (AsMfOneType) and map
                // to the same UI fiber type from mode and polish. For example, a single-mode APC
                // selection keeps only single-mode APC items on a connector of the same family.
                filter = x => EditionFilter(x,
                    y => y.Connector.AsMfOneType() == _testConfigurations.SelectedTestConfig.Connector.AsMfOneType() &&
                        y.FiberMode.ToUiFiberType(y.Polish) == _testConfigurations.SelectedTestConfig.Mode.ToUiFiberType(_testConfigurations.SelectedTestConfig.Polish));

                index = list =>
                {
                    // If the selected key is filtered out, FirstOrDefault yields null and IndexOf
                    // returns -1.
                    var itemToSelect = list.FirstOrDefault(x => x.Key == _testConfigurations.SelectedTestConfig.Key);
                    return list.IndexOf(itemToSelect);
                };
            }

            Filter(filter, index);

            IsEnabled = true;
            IsVisible = true;
        }

        private bool EditionFilter(TestConfigViewModel testConfig, System.Func<TestConfigViewModel, bool> predicate)
        {
            if (!predicate(testConfig))
            {
                return false;
            }

            // An item that passes the predicate is kept while editing even if hidden; outside
            // editing, hidden items drop out.
            return IsEditing || !testConfig.Hidden;
        }

        public override void ChangeSelectedViewModel(int selectedIndex)
        {
            // The old item is cleared before the base changes the index and the new one is flagged
            // after, so the flag moves from one to the other.
            var prevSelected = GetSelectedViewModel();

            if (prevSelected != null)
            {
                prevSelected.IsSelected = false;
            }

            base.ChangeSelectedViewModel(selectedIndex);

            var newSelected = GetSelectedViewModel();

            if (newSelected != null)
            {
                newSelected.IsSelected = true;
                // The chosen configuration becomes the model's SelectedTestConfig, which is what
                // each Refresh in these pickers reads.
                _testConfigurations.SelectedTestConfig = newSelected.TestConfig;
            }
        }

        public void Save()
        {
            // Does nothing until a Refresh has supplied a model.
            if (_testConfigurations != null)
            {
                _testConfigurations.Save();
            }
        }
    }
}
