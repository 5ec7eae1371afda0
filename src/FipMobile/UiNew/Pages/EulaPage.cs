/*
 * Modal page showing the EULA HTML document in a web page titled from resources. The parameterless
 * constructor builds a default web page with a simple close command for it. Subclasses can pass
 * their own page and close command.
 */
using System.Windows.Input;
using FipMobile.Commands;
using FipMobile.Ui.Pages;
using Xamarin.Forms;
using Resources = Ralsanex.Fip.Resources.Properties.Fip.Resources;

namespace FipMobile.UiNew.Pages
{
    class EulaPage : ModalPage
    {
        protected const string EulaPageUri = "end_user_license_agreement.html";

        public EulaPage() : this(CreatePage())
        {}

        /// <summary>
        /// The close command wraps the same page it will close.
        /// </summary>
        protected EulaPage(Page page) : this(new SimpleCloseCmd(page), page)
        {}

        protected EulaPage(ICommand closeCommand, Page page) : base(closeCommand, page)
        {
        }

        private static Page CreatePage()
        {
            return new CustomWebPage(GetTitle(), EulaPageUri, false);
        }

        protected static string GetTitle()
        {
            return Resources.General_EndUserLicenseAgreement;
        }
    }
}
