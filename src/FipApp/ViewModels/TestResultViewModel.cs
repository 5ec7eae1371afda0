/*
 * Mirrors the global verdict of the test display view model as a text Value. The entry is visible
 * only while the verdict is something other than NoResult. While a current test is set, it listens
 * for global-result and polarity-visibility changes and increments UpdateCount on each one, which
 * gives bindings a single property to watch for any refresh.
 */
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.ViewModels.ViewModels.Tests;

namespace FipApp.ViewModels
{
    internal class TestResultViewModel : TestInfoEntryViewModel<string>
    {
        public static string PropertyUpdateCount = nameof(UpdateCount);

        private readonly TestDisplayViewModel _testDisplayViewModel;
        private int _updateCount;

        public TestResultViewModel(TestDisplayViewModel testDisplayViewModel) : base(Ralsanex.Fip.Resources.Properties.Fip.Resources.MeasurementResultTitle)
        {
            _testDisplayViewModel = testDisplayViewModel;
            // The initial state comes from the verdict at construction. After that, Refresh
            // updates only IsVisible, and OpenCommandVisible is left to SetOpenCommand.
            OpenCommandVisible = _testDisplayViewModel.GlobalResult != Verdict.NoResult;
            IsVisible = _testDisplayViewModel.GlobalResult != Verdict.NoResult;
        }

        public int UpdateCount
        {
            get => _updateCount;
            private set => ChangeProperty(PropertyUpdateCount, value, ref _updateCount);
        }

        public Verdict Verdict => _testDisplayViewModel.GlobalResult;

        public bool PolarityResultVisible => _testDisplayViewModel.PolarityResultVisible;

        public string PolarityText => _testDisplayViewModel.PolarityText;

        public override string Value => Verdict.AsString();

        protected override void ChainCurrentTestProperties()
        {
            // Refresh runs first, so the entry reflects the current verdict even before any event
            // arrives.
            Refresh();
            _testDisplayViewModel.PropertyChanged += TestDisplayViewModelOnPropertyChanged;
        }

        protected override void UnchainCurrentTestProperties()
        {
            _testDisplayViewModel.PropertyChanged -= TestDisplayViewModelOnPropertyChanged;
        }

        private void TestDisplayViewModelOnPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TestDisplayViewModel.PropertyGlobalResult || e.PropertyName == TestDisplayViewModel.PropertyPolarityResultVisible)
            {
                Refresh();
            }
        }
        
        private void Refresh()
        {
            IsVisible = Verdict != Verdict.NoResult;
            // UpdateCount is incremented on every refresh, even when visibility is unchanged, so a
            // binding on it re-reads Verdict and the polarity values.
            UpdateCount++;
        }
    }
}
