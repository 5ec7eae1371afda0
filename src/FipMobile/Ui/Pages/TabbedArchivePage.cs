/*
 * A modal archive whose content is a tabbed page with the measurement archive first and the report
 * archive second, both obtained from ViewFactory. The private constructor lets the same tabbed
 * page go to the base and be kept. OpenFile on the tabbed page forwards to the measurement
 * archive.
 */
using System.Threading.Tasks;
using FipApp.Commands;
using FipMobile.UiNew.Pages;
using Xamarin.Forms;

namespace FipMobile.Ui.Pages
{
    class TabbedArchivePage : ModalPage
    {
        private readonly MyPage _myPage;

        public TabbedArchivePage(CloseModalPageArchiveCommand command, ViewFactory viewFactory) : this(command, new MyPage(viewFactory))
        {
            
        }

        private TabbedArchivePage(CloseModalPageArchiveCommand command, MyPage myPage) : base(command, myPage)
        {
            _myPage = myPage;
        }

        class MyPage : TabbedPage
        {
            private readonly CMaxArchivePage _measuresPage;
            private readonly ReportArchivePage _reportsPage;

            public MyPage(ViewFactory viewFactory)
            {
                // Pages come from the factory rather than being built here, so their view models
                // are supplied there.
                _measuresPage = viewFactory.GetPage<CMaxArchivePage>();
                _reportsPage = viewFactory.GetPage<ReportArchivePage>();

                Children.Add(_measuresPage);
                Children.Add(_reportsPage);

                Title = Ralsanex.Fip.Resources.Properties.Fip.Resources.TitleArchive;
            }

            public Task OpenFile(string filePath)
            {
                return _measuresPage.OpenFile(filePath);
            }
        }
    }
}
