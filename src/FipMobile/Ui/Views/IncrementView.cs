/*
 * Shows an increment sub-view inside a scroll view. It picks a horizontal layout when wider than
 * tall and a vertical one otherwise, on every platform, and rebuilds only when that orientation
 * changes. Leave detaches the size handler and leaves the current sub-view.
 */
using System;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Xamarin.Forms;

namespace FipMobile.Ui.Views
{
    public class IncrementView : ContentView
    {
        private readonly IncrementsViewModel _viewModel;
        private Increment.IncrementViewBase _currentView;

        public IncrementView(IncrementsViewModel viewModel)
        {
            _viewModel = viewModel;

            SizeChanged += OnSizeChanged;
        }

        public void Leave()
        {
            // Detaching first stops a late size change from building a new sub-view after leaving.
            SizeChanged -= OnSizeChanged;
            LeaveCurrentView();
        }

        private void LeaveCurrentView()
        {
            if (_currentView != null)
            {
                _currentView.Leave();
                _currentView = null;
            }
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            // Width and Height are -1 before layout, so those events are skipped.
            if (Width < 0 || Height < 0)
            {
                return;
            }

            // A 800x480 area picks horizontal; a square area picks vertical.
            if (Width > Height)
            {
                // The orientation has not changed, so the current sub-view is kept and nothing is
                // rebuilt.
                if (_currentView is Increment.IncrementViewHorizontal)
                {
                    return;
                }

                LeaveCurrentView();
                _currentView = new Increment.IncrementViewHorizontal(_viewModel);
            }
            else
            {
                if (_currentView is Increment.IncrementViewVertical)
                {
                    return;
                }

                LeaveCurrentView();
                _currentView = new Increment.IncrementViewVertical(_viewModel);
            }

            // A new scroll view wraps each newly built sub-view.
            Content = new ScrollView()
            {
                Content = _currentView
            };
        }
    }
}
