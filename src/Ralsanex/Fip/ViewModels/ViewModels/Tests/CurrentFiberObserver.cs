/*
 * Tracks which fiber the connector of a measure currently has selected and keeps a property-change
 * handler attached to that fiber only. Any change on the measure info re-reads the selected fiber.
 * When the fiber differs, the handler moves from the old fiber to the new one and CurrentFiber
 * raises its notification. Derived classes react to fiber changes through
 * CurrentFiberOnPropertyChanged and may extend RefreshMeasureInfo.
 */
using System.ComponentModel;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.Tests
{
    public abstract class CurrentFiberObserver : BaseViewModel
    {
        public static readonly string PropertyCurrentFiber = "CurrentFiber";
        protected readonly IMeasureInfo MeasureInfo;
        private MpoFiber _currentFiber;

        protected CurrentFiberObserver(IMeasureInfo measureInfo)
        {
            MeasureInfo = measureInfo;
            // Calls the private refresh instead of the virtual one, so a derived
            // RefreshMeasureInfo override does not run before the derived constructor has set its
            // fields.
            RefreshMeasureInfoPrivate();
            MeasureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        }

        public MpoFiber CurrentFiber
        {
            get { return _currentFiber; }
            private set { ChangeProperty(PropertyCurrentFiber, value, ref _currentFiber); }
        }

        protected abstract void CurrentFiberOnPropertyChanged(object sender, PropertyChangedEventArgs e);

        protected virtual void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshMeasureInfo();
        }

        protected virtual void RefreshMeasureInfo()
        {
            RefreshMeasureInfoPrivate();
        }

        private void RefreshMeasureInfoPrivate()
        {
            var currentFiber = MeasureInfo.Connector.GetSelectedFiber();
            // Reference check: the same fiber keeps its single subscription and raises nothing; a
            // null selection simply detaches the old fiber.
            if (currentFiber == CurrentFiber) return;

            if (CurrentFiber != null)
            {
                // Detaches first, so events from a fiber that is no longer selected stop reaching
                // the handler.
                CurrentFiber.PropertyChanged -= CurrentFiberOnPropertyChanged;
            }

            CurrentFiber = currentFiber;

            if (CurrentFiber != null)
            {
                CurrentFiber.PropertyChanged += CurrentFiberOnPropertyChanged;
            }
        }
    }
}
