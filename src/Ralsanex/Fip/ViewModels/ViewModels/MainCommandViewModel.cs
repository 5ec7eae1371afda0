/*
 * Pairs an ICommand with a full and an abbreviated label for display. The text setters are
 * private, so labels change only through SetText, and each change raises a notification through
 * ChangeProperty.
 */
using System.Windows.Input;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels
{
	public class MainCommandViewModel : BaseViewModel
	{
		public static string PropertyText = "Text";

		private string _text;
		private string _textAbreviated;

		public MainCommandViewModel(ICommand command)
		{
			Command = command;
		}

		public ICommand Command { get; private set; }
		public string Text 
		{ 
			get 
			{
				return _text;
			}
			private set
			{
				ChangeProperty(PropertyText, value, ref _text);
			}
		}
		public string TextAbreviated
		{
			get
			{
				return _textAbreviated;
			}
			private set
			{
				ChangeProperty("TextAbreviated", value, ref _textAbreviated);
			}
		}

        /// <summary>
        /// Uses the same text for both labels when no short form is needed.
        /// </summary>
        public void SetText(string text)
	    {
	        SetText(text, text);
	    }
        
        public void SetText(string text, string textAbreviated)
		{
			Text = text;
			TextAbreviated = textAbreviated;
		}	
	}
}
