/*
 * Root page: a navigation bar pinned to the top and an SPA view filling the rest, with the info
 * container attached to the SPA view. It listens to the tab view model. A change of selected view
 * fetches a view from the factory and swaps it into the SPA main content. A change of application
 * or modal state re-runs Refresh. The current view and the info view are activated and deactivated
 * together, and only while no modal is shown. Handlers hop to the main thread before touching
 * views.
 */
using System;
using System.ComponentModel;
using FipApp.Commands;
using FipApp.ViewModels;
using FipMobile.Ui.Pages;
using FipMobile.UiNew.Mpo;
using Ralsanex.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace FipMobile.UiNew.Pages
{
    class ApplicationPage : ContentPage
    {
        private readonly ViewFactory _viewFactory;
        private readonly FipTabViewModel _viewModel;
        private readonly NavigationLayout _navigationLayout;
        private readonly SpaView _spaView;
        private readonly TestInfoViewContainer _infoView;

        private IActivableView _currentView;

        public ApplicationPage(ViewFactory viewFactory, FipTabViewModel viewModel)
        {
            Title = "CMax2";

            On<iOS>().SetUseSafeArea(true);
            
            _navigationLayout = viewFactory.GetView<NavigationLayout>();
            _spaView = viewFactory.GetView<SpaView>();
            _infoView = viewFactory.GetView<TestInfoViewContainer>();
            _spaView.InfoContent = _infoView;

            var rootLayout = new RelativeLayout();

            // Top-left at full parent width; no height constraint is given, so the bar keeps its
            // own height.
            rootLayout.Children.Add(_navigationLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(p => p.Width));

            // Placed directly under the bar and given the remaining height. For example, a parent
            // 800 high with a 60-high bar gives y 60 and height 740.
            rootLayout.Children.Add(_spaView,
                Constraint.Constant(0),
                Constraint.RelativeToView(_navigationLayout, (p, v) => v.Height),
                Constraint.RelativeToParent(p => p.Width),
                Constraint.RelativeToView(_navigationLayout, (p, v) => p.Height - v.Height));

			Content = rootLayout;

            _viewFactory = viewFactory;
            _viewModel = viewModel;
            BindingContext = viewModel;
            Refresh();
            ChangeView();

            // Subscribed only after the first view has been chosen and shown.
            viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Application and modal state changes only recompute activation; a selected-view
            // change swaps the view.
            if (e.PropertyName == FipTabViewModel.PropertyApplicationState)
            {
                OnApplicationStateChanged();
            }
            else if (e.PropertyName == FipTabViewModel.PropertyModalState)
            {
                OnModalStateChanged();
            }
            else if (e.PropertyName == FipTabViewModel.PropertySelectedView)
            {
                OnSelectedViewChanged();
            }
        }

        private void OnApplicationStateChanged()
        {
            Device.BeginInvokeOnMainThread(() => Refresh());
        }

        private void OnModalStateChanged()
        {
            Device.BeginInvokeOnMainThread(() => Refresh());
        }

        private void OnSelectedViewChanged()
        {
            Device.BeginInvokeOnMainThread(() => ChangeView());
        }

        private IActivableView GetView()
        {
            // Several states share one view type, and an unlisted value throws.
            switch (_viewModel.SelectedView)
            {
                case FipTabViewModel.Views.Disconnected:
                    return _viewFactory.GetView<DisconnectedView>();

                case FipTabViewModel.Views.ConnectionInProgress:
                    return _viewFactory.GetView<ConnectionInProgressView>();

                case FipTabViewModel.Views.FirmwareUpdateInProgress:
                    return _viewFactory.GetView<FirmwareUpdateInProgressView>();

                case FipTabViewModel.Views.LiveVideo:
                    return _viewFactory.GetView<ProbeView>();

                case FipTabViewModel.Views.LiveVideoMpo:
                    return _viewFactory.GetView<MpoProbeView>();

				case FipTabViewModel.Views.CaptureInProgress:
                case FipTabViewModel.Views.AnalysisInProgress:
                    return _viewFactory.GetView<CaptureInProgressView>();

                case FipTabViewModel.Views.AnalysisInProgressMpo:
                case FipTabViewModel.Views.CaptureMpo:
                case FipTabViewModel.Views.MeasureMpo:
                    // When the current view is already this type it is returned as is, so moving
                    // between these three states keeps the same instance and ChangeView exits
                    // early.
                    if (_currentView is AnalysisNavigableMpoMeasureImageView) { return _currentView; }
                    return _viewFactory.GetView<AnalysisNavigableMpoMeasureImageView>();

                case FipTabViewModel.Views.Capture:
                case FipTabViewModel.Views.Measure:
                    return _viewFactory.GetView<MeasureView>();

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ChangeView()
        {
            // Undefined selects nothing, and the displayed view stays.
            if (_viewModel.SelectedView == FipTabViewModel.Views.Undefined) return;

            var view = GetView();

            // Same instance already shown: nothing is swapped or reactivated.
            if ((object)view == _spaView.MainContent) return;

            TaskRunner.Current.RunOnUiThread(() =>
            {
                _spaView.MainContent = (View)view;
                SetCurrentView(view);
            });
        }

        private void Refresh()
        {
            if (_viewModel == null) return;

            // Any modal state other than None deactivates the current view. Returning to None
            // activates it again.
            if (_viewModel.ModalState == FipApp.States.ModalState.None)
            {
                ActivateCurrentView();
            }
            else
            {
                DeactivateCurrentView();
            }
        }

        internal void SetCurrentView(IActivableView currentView)
        {
            // Reference comparison: the same view causes no deactivate/activate cycle.
            if (currentView == _currentView) return;
           
            // Deactivated before the field changes, so the outgoing view is the one stopped; the
            // new one is then activated.
            DeactivateCurrentView();
            _currentView = currentView;
            ActivateCurrentView();
        }

        private void ActivateCurrentView()
        {
            if (_viewModel != null)
            {
                // Activation is held back while a modal is open. Refresh activates the view once
                // the modal state is back to None.
                if (_viewModel.ModalState != FipApp.States.ModalState.None)
                {
                    return;
                }
            }

            // The Activated check makes repeated calls harmless. The info view is toggled only
            // when the current view actually changes state.
            if (_currentView != null && !_currentView.Activated)
            {
                _currentView.Activate();
                _infoView.InfoView.Activate();
            }

        }

        private void DeactivateCurrentView()
        {
            if (_currentView != null && _currentView.Activated)
            {
                _currentView.Deactivate();
                _infoView.InfoView.Deactivate();
            }
        }
    }
}
