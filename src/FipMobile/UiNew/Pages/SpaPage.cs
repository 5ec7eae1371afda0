/*
 * Acts as the application's root navigation page. It pushes the application page, initializes the
 * toolbar and user message views, and on first launch shows a permission disclosure page modally.
 * Modal pages follow the application state held by the StatesBinder: the constructor registers
 * SubjectChange as its callback, and each change of modal state schedules RefreshModalPage on the
 * main thread. That method either pops closable modal pages or pushes the page matching the new
 * state. The static Current property exposes the most recently constructed instance.
 */
using System;
using System.Threading.Tasks;
using FipApp.States;
using FipApp.ViewModels;

using FipMobile.Ui;
using FipMobile.Ui.Pages;

using FipMobile.Utilities;
using FipMobile.ViewModels;

using Ralsanex.Mvvm;

using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    class SpaPage : NavigationPage
    {
        private readonly MainViewModel _viewModel;
        private readonly ViewFactory _viewFactory;
        private readonly IKeyboardHelper _keyboardHelper;
        private readonly ApplicationPage _fipPage;
        private readonly StatesBinder _statesBinder;
        private readonly PermissionDisclosureViewModel disclosureViewModel;

        public static SpaPage Current { get; private set;} 

        public SpaPage(MainViewModel viewModel, PermissionDisclosureViewModel permissionDisclosureViewModel, ViewFactory viewFactory, IKeyboardHelper keyboardHelper, StatesBinder statesBinder)
        {
            BarBackgroundColor = Styles.DORLEREXLightBlue;
            BindingContext = viewModel;
            _viewModel = viewModel;
            // The title is set before UserMessageView.Initialize reads it below.
            _viewModel.AppTitle = "ConnectorMax2";
            _viewFactory = viewFactory;
            _keyboardHelper = keyboardHelper;
            _statesBinder = statesBinder;
            disclosureViewModel = permissionDisclosureViewModel;
            _fipPage = viewFactory.GetPage<ApplicationPage>();
            

            ToolbarView toolbarView = viewFactory.GetLogicView<ToolbarView>();
            toolbarView.Initialize(_fipPage);
            UserMessageView userMessageView = viewFactory.GetLogicView<UserMessageView>();
            userMessageView.Initialize(_viewModel.AppTitle);

            // Registered before the first page is pushed, so state changes from this point on
            // drive modal navigation.
            _statesBinder.Initialize(SubjectChange);
            PushAsync(_fipPage);

            Current = this;

            // Fire-and-forget: the constructor returns without waiting for the disclosure page to
            // be pushed.
            CheckDisclosure();
        }

        async void CheckDisclosure()
        {
            if(disclosureViewModel.IsFirstLaunch)
            {
                // The disclosure info is loaded before the page that displays it is created.
                disclosureViewModel.LoadDisclosureInfo();
                await this.Navigation.PushModalAsync(new PermissionDisclosurePage(disclosureViewModel));
            }
        }

        protected override async void OnAppearing()
        {
            // The application page is made visible before base appearance handling; OnDisappearing
            // hides it only after base handling.
            ShowFipPage();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            HideFipPage();
        }

        async Task RemoveModalPages()
        {
            // Pops from the top while the top page is an IModalPage that reports CanClose. The
            // first top page that is not one, or that refuses to close, stops the loop, leaving it
            // and everything beneath it in place.
            while (Navigation.ModalStack.Count > 0)
            {
                IModalPage modal = Navigation.ModalStack[Navigation.ModalStack.Count - 1] as IModalPage;
                if(modal != null && modal.CanClose)
                {
                    // Each modal is told to close and the keyboard is hidden before the pop; the
                    // page is hidden only after the pop completes.
                    modal.Close();
                    _keyboardHelper.HideKeyboard();
                    await Navigation.PopModalAsync();
                    HideModalPage(modal);
                }
                else
                {
                    break;
                }
            }
        }

        void ShowFipPage()
        {
            ShowPage(_fipPage);
        }

        void ShowPage(Page page)
        {
            if (page == null)
                return;
            page.IsVisible = true;
        }

        void HideFipPage()
        {
            HidePage(_fipPage);
        }

        void HidePage(Page page)
        {
            if (page == null)
                return;
            page.IsVisible = false;
        }

        void HideModalPage(IModalPage modalPage)
        {
            HidePage(modalPage as Page);
        }

        async Task RefreshModalPage()
        {
            ModalState state = _statesBinder.CurrentStates.ModalState;
            // Example: switching to None pops closable modals; switching to Help while a secondary
            // state is active does nothing.
            if (state == ModalState.None)
            {
                await RemoveModalPages();
                return;
            }
            // While any secondary application state is active, no modal page is pushed.
            if (_statesBinder.CurrentStates.ApplicationSecondaryState != ApplicationSecondaryState.None)
            {
                return;
            }
            // Each branch pushes on top of whatever modal stack is present; nothing is popped
            // first.
            switch (state)
            {
                case ModalState.AppSettings:
                    await PushModalPage<ApplicationSettingsPage>();
                    break;
                case ModalState.Help:
                    await PushModalPage<HelpPage>();
                    break;
                case ModalState.Support:
                    await PushModalPage<SupportPage>();
                    break;
                case ModalState.About:
                    await PushModalPage<AboutPage>();
                    break;
                case ModalState.Archive:
                    await PushModalPage<TabbedArchivePage>();
                    break;
                case ModalState.AnalysisConfiguration:
                    await PushModalPage<AnalysisConfigurationPage>();
                    break;
                case ModalState.Naming:
                case ModalState.Identification:
                    // During Measure or Capture, Identification and Naming each open their own
                    // page; in any other application state, both open the identification hub.
                    ApplicationState appState = _statesBinder.CurrentStates.ApplicationState;
                    if (appState == ApplicationState.Measure || appState == ApplicationState.Capture)
                    {
                        if (state == ModalState.Identification)
                        {
                            await PushModalPage<ModalIdentificationPage>();
                        }
                        else
                        {
                            await PushModalPage<ModalAutonamingPage>();
                        }
                    }
                    else
                    {
                        await PushModalPage<IdentificationHubPage>();
                    }
                    break;
                case ModalState.TestConfig:
                    await PushModalPage<TestConfigurationsPage>();
                    break;
                case ModalState.Result:
                    await PushModalPage<ResultPage>();
                    break;
                // Any modal state without a case here throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The IModalPage constraint lets RemoveModalPages recognize and close these pages later.
        /// </summary>
        async Task PushModalPage<TPage>() where TPage : Page, IModalPage
        {
            TPage view = _viewFactory.GetPage<TPage>();
            await this.Navigation.PushModalAsync(view);
        }

        public bool TryGoBack()
        {
            // Always reports true and does no navigation.
            return true;
        }

        private void SubjectChange(ApplicationStates oldStates, ApplicationStates newStates)
        {
            // The first callback, whose oldStates is null, is skipped, as are changes that leave
            // ModalState unchanged.
            if ((oldStates != null) && (newStates.ModalState != oldStates.ModalState))
            {
                // Marshalled to the main thread because RefreshModalPage performs navigation.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(
                    async () => { await RefreshModalPage(); });
            }
        }
    }
}
