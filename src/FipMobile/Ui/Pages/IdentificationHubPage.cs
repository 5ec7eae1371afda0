/*
 * Hosts identification screens as tabs inside a modal page. The public constructor builds a
 * private TabbedPage, and the private constructor passes it to the base page and then fills it. It
 * adds identification and autonaming tabs in an order set by the view model, plus an increment tab
 * when supported. Each appearance, disappearance or tab switch deactivates the recorded tab and
 * activates the current one, and the hub view model is told which tab view model is active.
 * Closing is allowed when no tab is recorded or when the active tab's view model is valid.
 */
using Xamarin.Forms;
using FipApp.Commands;
using FipApp.ViewModels;
using FipMobile.UiNew.Pages;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Mvvm;

namespace FipMobile.Ui.Pages
{
	class IdentificationHubPage : ModalPage
	{
		private readonly MyPage _myPage;

		/// <summary>
		/// Chains through the private constructor so that the same MyPage instance is both given to
		/// the base page and kept in _myPage.
		/// </summary>
		public IdentificationHubPage(CloseModalIdentificationCommand command,
			IdentificationHubViewModel viewModel,
			ViewFactory viewFactory,
			IAnalyticsTracker analyticsTracker)
			: this(command, new MyPage(viewModel, viewFactory, analyticsTracker))
		{
			
		}

		private IdentificationHubPage(CloseModalIdentificationCommand command, MyPage myPage)
			: base(command, myPage)
		{
			_myPage = myPage;
			// Tabs are added only after the base constructor has pushed MyPage as the navigation
			// root.
			_myPage.Initialize();
		}

		public override bool CanClose
		{
			get { return _myPage.CanClose(); }
		}

		private class MyPage : TabbedPage
		{
			private IEmbededTabbedIdentificationPage _currentEmbededPage;
			private readonly IdentificationHubViewModel _viewModel;
			private readonly ViewFactory _viewFactory;
			private readonly IAnalyticsTracker analyticsTracker;

			public MyPage(IdentificationHubViewModel viewModel, ViewFactory viewFactory, IAnalyticsTracker analyticsTracker)
			{
				_viewModel = viewModel;
				_viewFactory = viewFactory;
				this.analyticsTracker = analyticsTracker;
			}

			public void Initialize()
			{
				var tabIdentificationPage = _viewFactory.GetPage<TabIdentificationPage>();
				var autonamingPage = _viewFactory.GetPage<AutonamingPage>();
				// The first child added becomes CurrentPage, so this branch decides which tab
				// opens first and which title is read below.
				if (_viewModel.IdentificationAsStartingPage)
				{
					Children.Add(tabIdentificationPage);
					Children.Add(autonamingPage);
				}
				else
				{
                    Children.Add(autonamingPage);
					Children.Add(tabIdentificationPage);
				}
				if (_viewModel.OwnerStateSupportIncrement())
				{
					var incrementPage = _viewFactory.GetPage<IncrementPage>();
					Children.Add(incrementPage);
				}
				// The cast requires the opening tab to implement IEmbededTabbedIdentificationPage.
				// The hub takes its title from that tab.
				_currentEmbededPage = (IEmbededTabbedIdentificationPage)CurrentPage;
				Title = CurrentPage.Title;
			}

			protected override void OnAppearing()
			{
				base.OnAppearing();
				SetCurrentPageActive();
			}

			protected override void OnDisappearing()
			{
				base.OnDisappearing();
                // An analytics event is sent every time the tab host disappears, before the active
                // tab is deactivated.
                analyticsTracker.TrackEvent("OnViewChangeIdentifierNewCapture");
				SetCurrentPageInactive();
			}

			protected override void OnCurrentPageChanged()
			{
				base.OnCurrentPageChanged();
				// Deactivation comes before activation. This calls Leave on the old tab and
				// removes its PropertyChanged handler before the new tab is entered and
				// subscribed.
				SetCurrentPageInactive();
				SetCurrentPageActive();
			}

			private void SetCurrentPageActive()
			{
				_currentEmbededPage = (IEmbededTabbedIdentificationPage) CurrentPage;
				_viewModel.SetCurrentViewModelActive(_currentEmbededPage.TabbedViewModel);
				_currentEmbededPage.DidBecomeActiveInTabbedPage();
				_currentEmbededPage.TabbedViewModel.PropertyChanged += TabbedViewModelOnPropertyChanged;
			}

			private void SetCurrentPageInactive()
			{
				// The hub's active view model is cleared even when no tab is recorded. The null
				// check lets repeated calls pass harmlessly.
				_viewModel.SetCurrentViewModelActive(null);
				if (_currentEmbededPage != null)
				{
					_currentEmbededPage.DidBecomeDisabledInTabbedPage();
					_currentEmbededPage.TabbedViewModel.PropertyChanged -= TabbedViewModelOnPropertyChanged;
					_currentEmbededPage = null;
				}
			}

			private void TabbedViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
			{
			}

			public bool CanClose()
			{
				if (_currentEmbededPage == null)
					return true;
				return _currentEmbededPage.TabbedViewModel.IsValid;
			}
		}
	}

	/// <summary>
	/// An identification page adapted to the tab host. Its ViewModel must be a TabbedViewModel,
	/// which is entered when the tab becomes active and left when it is deactivated.
	/// </summary>
	class TabIdentificationPage : IdentificationPage, IEmbededTabbedIdentificationPage
	{
		public TabIdentificationPage(IdentificationViewModel viewModel, IAnalyticsTracker analyticsTracker)
			: base(viewModel, analyticsTracker)
		{
		}

		public TabbedViewModel TabbedViewModel
		{
			get
			{
				return (TabbedViewModel)ViewModel;
			}
		}

		public void DidBecomeActiveInTabbedPage()
		{
			((TabbedViewModel) ViewModel).Enter();
		}

		public void DidBecomeDisabledInTabbedPage()
		{
			((TabbedViewModel)ViewModel).Leave();
		}
	}
}
