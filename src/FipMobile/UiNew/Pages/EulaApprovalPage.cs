/*
 * EULA modal that reports CanClose only after its inner web page's accept or decline handler has
 * run. That handler also sets the view model's Approved flag to the answer given.
 */
using Ralsanex.Fip.ViewModels.ViewModels;
using FipMobile.Ui.Pages;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    class EulaApprovalPage : EulaPage
    {
        private readonly MyCustomWebPage _page;

        public EulaApprovalPage(EulaViewModel eulaViewModel) : this(new MyCustomWebPage(eulaViewModel))
        {
        }

        /// <summary>
        /// Keeps the same page instance passed to the base, so CanClose can read its Confirmed
        /// flag.
        /// </summary>
        private EulaApprovalPage(MyCustomWebPage page) : base(null, page)
        {
            _page = page;
        }
        
        public override bool CanClose
        {
            get { return _page.Confirmed; }
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        private class MyCustomWebPage : CustomWebPage
        {
            private readonly EulaViewModel _eulaViewModel;

            public MyCustomWebPage(EulaViewModel eulaViewModel) : base(GetTitle(), EulaPageUri, true)
            {
                _eulaViewModel = eulaViewModel;
            }

            public bool Confirmed { get; private set; }

            protected override void OnAcceptPressed()
            {
                base.OnAcceptPressed();
                // Confirmed is set for both answers: it records that an answer was given, while
                // Approved holds which one.
                Confirmed = true;
                _eulaViewModel.Approved = true;
            }

            protected override void OnDeclinePressed()
            {
                base.OnDeclinePressed();
                Confirmed = true;
                _eulaViewModel.Approved = false;
            }
        }
    }
}
