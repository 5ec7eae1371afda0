/*
 * Shows an autonaming sub-view inside a scroll view and chooses that sub-view when the size
 * changes. On Android it uses a horizontal layout when wider than tall and a vertical one
 * otherwise, and rebuilds only when that orientation flips. On iOS it creates one vertical layout
 * and keeps it. Leave detaches the size handler and calls Leave on the current sub-view.
 */
using System;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Xamarin.Forms;

namespace FipMobile.Ui.Views
{
    public class AutonamingView : ContentView
    {
        readonly AutonamingViewModel _viewModel;
        Autonaming.AutonamingViewBase _currentView;

        public AutonamingView(AutonamingViewModel viewModel)
        {
            _viewModel = viewModel;

            SizeChanged += OnSizeChanged;
        }

        public void Leave()
        {
            SizeChanged -= OnSizeChanged;
            // Detaching first stops a late size change from building a new sub-view after leaving.
            LeaveCurrentView();
        }

        private void LeaveCurrentView()
        {
            if (_currentView != null)
            {
                _currentView.Leave();
                // Cleared so that a later refresh builds a new sub-view.
                _currentView = null;
            }
        }

        private void RefreshCurrentView()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    RefreshiOS();
                    break;
                case Device.Android:
                // Every platform other than iOS takes the Android path.
                default:
                    RefreshAndroid();
                    break;
            }
        }

        private void RefreshAndroid()
        {
			// Xamarin.Forms reports -1 for Width and Height before layout, so nothing is built
			// until real sizes arrive.
			if (Width < 0 || Height < 0)
			{
				return;
			}

			// A 800x480 area gets the horizontal view; a square area counts as vertical.
			if (Width > Height)
			{
				// The orientation has not changed, so the existing sub-view and its state are
				// kept.
				if (_currentView is Autonaming.AutonamingViewHorizontal)
				{
					return;
				}

				LeaveCurrentView();
				_currentView = new Autonaming.AutonamingViewHorizontal(_viewModel);
			}
			else
			{
				if (_currentView is Autonaming.AutonamingViewVertical)
				{
					return;
				}

				LeaveCurrentView();
				_currentView = new Autonaming.AutonamingViewVertical(_viewModel);
			}

			Content = new ScrollView()
			{
				Content = _currentView
			};
        }

        private void RefreshiOS()
        {
            // After the first build, orientation and later size changes are ignored on iOS.
            if (_currentView == null)
            {
                _currentView = new Autonaming.AutonamingViewVertical(_viewModel);
                Content = new ScrollView()
                {
                    Content = _currentView
                };
            }
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            RefreshCurrentView();
        }
    }
}
