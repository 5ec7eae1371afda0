/*
 * Adds directional fiber selection to the connector grid. The selected index lives on the measure
 * connector, and each move wraps around the grid and skips fibers still in the Uninitialized
 * state. Fibers are treated as a row-major array with Cols entries per row. Setting SelectedIndex
 * checks the range, writes it to the model, raises the change and moves focus to the chosen fiber.
 * When the first results arrive, the selection jumps to the arrangement's first valid fiber.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using System;
using System.Linq;

namespace Ralsanex.Fip.ViewModels.ViewModels.Mpo
{
    public class SelectableMpoConnectorViewModel : MpoConnectorViewModel, ISelectedIndexCoordinator
    {
        public const string PropertySelectedIndex = "SelectedIndex";
        protected const int DefaultSelectedIndex = 0;

        private readonly FocusViewModel _focusViewModel;
        public SelectableMpoConnectorViewModel(IMeasureInfo measureInfo, FocusViewModel focusViewModel)
            : base(measureInfo)
        {
            _focusViewModel = focusViewModel;
        }

        public virtual int SelectedIndex
        {
            get { return MeasureInfo.Connector.SelectedFiberIndex; }
            protected set
            {
                // Out-of-range values, including the -1 that the lookups return when nothing is
                // selectable, are ignored with no notification. An Uninitialized fiber can still
                // be set here; ChangeSelectedIndex checks for that.
                if (IsIndexPresent(value) == false)
                    return;

                MeasureInfo.Connector.SelectedFiberIndex = value;
                RaiseSelectedIndexPropertyChanged();

                if (_focusViewModel != null)
                    UpdateFocus();
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Runs whenever IsWaitingFirstResults is raised as false, moving the selection to
            // FirstValidIndex.
            if (propertyName == PropertyIsWaitingFirstResults && IsWaitingFirstResults == false)
                SelectedIndex = FirstValidIndex;
        }

        private void UpdateFocus()
        {
            var selectedFiber = MeasureInfo.Connector.GetSelectedFiber();

            _focusViewModel.UpdateFocus(selectedFiber);
        }

        public void ChangeSelectedIndex(int selectedIndex)
        {
            // The index must be within Fibers, because it is used to index the collection before
            // any range check.
            if (IsFiberPresent(Fibers[selectedIndex]))
                SelectedIndex = selectedIndex;
        }

        public void RaiseSelectedIndexPropertyChanged()
        {
            OnPropertyChanged(PropertySelectedIndex);
        }

        public void GoToNextTopIndex()
        {
            SelectedIndex = GetNextTopIndex(SelectedIndex);
        }

        public int GetNextTopIndex(int currentIndex)
        {
            if (Fibers.Count == 0)
                return 0;

            // With Cols 4, 12 fibers and current 5, this scans index 9. If 9 is not selectable, it
            // wraps to column 5 % 4 = 1 and scans index 1, stopping before 5. Returns -1 if no
            // candidate is selectable.
            var newIndex = GetNextSelectedIndexVertically(currentIndex + Cols, Fibers.Count);

            if (newIndex < 0)
            {
                var startColumn = currentIndex % Cols;

                newIndex = GetNextSelectedIndexVertically(startColumn, currentIndex);
            }

            return newIndex;
        }

        public void GoToNextBottomIndex()
        {
            SelectedIndex = GetNextBottomIndex(SelectedIndex);
        }

        public int GetNextBottomIndex(int currentIndex)
        {
            if (Fibers.Count == 0)
                return 0;

            // With Cols 4, 12 fibers and current 5, this scans index 1 first. It then wraps to 12
            // - (4 - 1) = 9 and scans 9 down to 5, so the current fiber itself can be returned.
            var startColumn = currentIndex % Cols;

            var newIndex = GetNextSelectedIndexVerticallyReverseLookup(currentIndex - Cols, startColumn);

            if (newIndex < 0)
            {
                newIndex = GetNextSelectedIndexVerticallyReverseLookup(Fibers.Count - (Cols - startColumn), currentIndex);
            }

            return newIndex;
        }

        public void GoToNextRightIndex()
        {
            SelectedIndex = GetNextRightIndex(SelectedIndex);
        }

        public int GetNextRightIndex(int currentIndex)
        {
            if (Fibers.Count == 0)
                return 0;

            // The scan excludes the current index in both passes, so when no other fiber is
            // selectable the result is -1.
            var newIndex = GetNextSelectedIndex(currentIndex + 1, Fibers.Count);

            if (newIndex < 0)
            {
                newIndex = GetNextSelectedIndex(0, currentIndex);
            }

            return newIndex;
        }

        public void GoToNextLeftIndex()
        {
            SelectedIndex = GetNextLeftIndex(SelectedIndex);
        }

        public int GetNextLeftIndex(int currentIndex)
        {
            if (Fibers.Count == 0)
                return 0;

            // Unlike the rightward move, the wrap pass includes the current index, so it returns
            // the current fiber when it is the only selectable one.
            var newIndex = GetNextSelectedIndexReverseLookup(currentIndex - 1, 0);

            if (newIndex < 0)
            {
                newIndex = GetNextSelectedIndexReverseLookup(Fibers.Count - 1, currentIndex);
            }

            return newIndex;
        }

        private int GetNextSelectedIndexVertically(int startIndex, int endIndex)
        {
            var newIndex = -1;
            // The column count is read once; each step jumps a whole row within the same column.
            var cols = Cols;

            for (var iIndex = startIndex; iIndex < endIndex; iIndex += cols)
            {
                if (IsFiberSelectable(iIndex))
                {
                    newIndex = iIndex;
                    break;
                }
            }
            return newIndex;
        }

        private int GetNextSelectedIndexVerticallyReverseLookup(int startIndex, int endIndex)
        {
            var newIndex = -1;
            var cols = Cols;

            // The end index is inclusive here, unlike the forward scans.
            for (var iIndex = startIndex; iIndex >= endIndex; iIndex -= cols)
            {
                if (IsFiberSelectable(iIndex))
                {
                    newIndex = iIndex;
                    break;
                }
            }
            return newIndex;
        }

        private int GetNextSelectedIndex(int startIndex, int endIndex)
        {
            var newIndex = -1;
            for (var iIndex = startIndex; iIndex < endIndex; iIndex++)
            {
                if (IsFiberSelectable(iIndex))
                {
                    newIndex = iIndex;
                    break;
                }
            }
            return newIndex;
        }

        private int GetNextSelectedIndexReverseLookup(int startIndex, int endIndex)
        {
            var newIndex = -1;
            for (var iIndex = startIndex; iIndex >= endIndex; iIndex--)
            {
                if (IsFiberSelectable(iIndex))
                {
                    newIndex = iIndex;
                    break;
                }
            }
            return newIndex;
        }

        private bool IsFiberSelectable(int fiberIndex)
        {
            if (!IsIndexPresent(fiberIndex))
                return false;
            // Selectable means both in range and past the Uninitialized state.
            return IsFiberPresent(Fibers[fiberIndex]);
        }

        private bool IsIndexPresent(int fiberIndex)
        {
            if (Fibers == null || fiberIndex >= Fibers.Count || fiberIndex < 0)
                return false;
            return true;
        }

        private bool IsFiberPresent(FiberMeasureViewModel fiber)
        {
            return fiber.State != FiberState.Uninitialized;
        }
    }
}
