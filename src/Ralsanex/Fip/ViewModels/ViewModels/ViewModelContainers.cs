/*
 * Wraps a UserMessageDetail for display. It exposes the detail's fields read-only and hands the
 * user's answer back to it.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.ViewModels.ViewModels;

namespace Ralsanex.Fip.ViewModels.ViewModels
{
	public class ErrorMessageViewModel : Mvvm.BaseViewModel
	{
		private readonly UserMessageDetail _detail;

		public ErrorMessageViewModel(UserMessageDetail detail)
		{
			_detail = detail;
		}

		public string Title { get { return _detail.Title; } }
		public string Subtitle { get { return _detail.Subtitle; } }
		public string Message { get { return _detail.Message; } }
		public MessageType Question { get { return _detail.PossibleAnswers; } }
		public MessageSeverity Severity { get { return _detail.Severity; } }

		/// <summary>
		/// Choice and PositiveAnswerChoice are plain values on this view model. This class never
		/// forwards them to _detail.
		/// </summary>
		public string Choice { get; set; }
		public string[] UserChoices { get { return _detail.UserChoices; } }

		public string PositiveAnswerChoice { get; set; }
		public MessageType Answer { get; private set; }

		public UserMessageType UserMessageType { get { return _detail.UserMessageType; } }

		/// <summary>
		/// The answer is recorded locally first and then passed to _detail.Complete.
		/// </summary>
		public void SetAnswer(MessageType answer)
		{
			Answer = answer;
			_detail.Complete(answer);
		}

		/// <summary>
		/// Closing without a choice still completes the message, using the detail's own
		/// DismissAnswer.
		/// </summary>
		public void Dismiss()
		{
			SetAnswer(_detail.DismissAnswer);
		}
	}
}
