/*
 * Base for the modal screens: a NavigationPage with its bar shown and a Done item that runs the
 * close command. Its root is either a ContentPage built from a title and a view, or a page
 * supplied by the caller.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace FipMobile.Ui.Pages
{
	class ModalPage : NavigationPage, IModalPage
	{
		private readonly ICommand _closeCommand;
		private readonly ContentPage _contentPage;

		public ModalPage(ICommand closeCommand,string title, View view):this(closeCommand)
		{
		    _contentPage = new ContentPage
		                   {
		                       Title = title,
		                       Content = view
		                   };

		    PushAsync(_contentPage);
		}

		/// <summary>
		/// With a null closeCommand no Done item is added, and Close then does nothing.
		/// </summary>
		private ModalPage(ICommand closeCommand)
		{
		    SetHasNavigationBar(this, true);
		    BarBackgroundColor = Styles.DORLEREXLightBlue;
            _closeCommand = closeCommand;
			if (_closeCommand != null)
			{
                var toolbarItem = new ToolbarItem
                {
                    Command = _closeCommand,
                    IconImageSource = "ic_close.png",
                    Priority = int.MaxValue,
                    Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.Done
                } ;
				ToolbarItems.Add(toolbarItem);
			}
		}

		protected ModalPage(ICommand closeCommand, Page page):this(closeCommand)
		{
			PushAsync(page);
		}
        

		public void SetView(View view)
		{
			// Only pages built from a title and a view have _contentPage. Pages built from a Page
			// ignore SetView.
			if (_contentPage != null)
			{
				_contentPage.Content = view;
			}
		}

		public virtual bool CanClose
		{
			get { return true; }
		}

		public virtual void Close()
		{
			if (_closeCommand != null)
			{
				_closeCommand.Execute(null);
			}
		}

		/// <summary>
		/// Returning true consumes the back press, so nothing is popped here and closing is left to
		/// the close command.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			Close();
			return true;
		}

		protected void PushPage(ModalPage page)
		{
			Navigation.PushModalAsync(page);
		}
	}
}
