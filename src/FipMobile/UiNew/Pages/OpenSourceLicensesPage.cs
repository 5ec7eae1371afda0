/*
 * Modal page that shows the bundled open source licence HTML page in a web page, closed through a
 * command built for that same page.
 */
using FipMobile.Commands;
using FipMobile.Ui.Pages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class OpenSourceLicensesPage : ModalPage
    {
        private const string OpenSourcePageUri = "open_source_licenses.html";

        /// <summary>
        /// Chaining through the private constructor lets the one created page go to both the close
        /// command and the base.
        /// </summary>
        public OpenSourceLicensesPage() : this(CreatePage())
        {
        }

        private OpenSourceLicensesPage(Page page) : base(new SimpleCloseCmd(page), page)
        {
        }
        

        private static Page CreatePage()
        {
            return new CustomWebPage(Resources.General_OpenSourceLicenses, OpenSourcePageUri, false);
        }
    }
}
