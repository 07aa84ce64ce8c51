/*
 * Status-bar view model base that copies two messenger messages into bindable text. The Reason of
 * a GTFlexLicErrorMessage goes to FlexError, and the count from GTFailSafeStartsLeftMessage goes
 * to InfoStartsLeft. InfoMessage is only set by callers.
 */
using GalaSoft.MvvmLight.Messaging;
using Shared.Messages;

namespace Shared.ViewModel
{
	public abstract class GTStatusBarModelView : GTBindableBaseNoValidation
	{
		private string _flexError;
		private string _infoMessage;
		private string _infoStartsLeft;


		protected GTStatusBarModelView()
		{
			Messenger.Default.Register<GTFailSafeStartsLeftMessage>(this, ChangeStartsLeft);
			Messenger.Default.Register<GTFlexLicErrorMessage>(this, ErrorMessage);
		}

		public string FlexError
		{
			get => _flexError;
			set => SetProperty(ref _flexError, value);
		}

		public string InfoMessage
		{
			get => _infoMessage;
			set => SetProperty(ref _infoMessage, value);
		}

		public string InfoStartsLeft
		{
			get => _infoStartsLeft;
			set => SetProperty(ref _infoStartsLeft, value);
		}


		private void ChangeStartsLeft(GTFailSafeStartsLeftMessage obj)
		{
			// A count of -1 clears the text; a count of 3 gives "Fail safe starts left 3".
			InfoStartsLeft = obj.LeftStarts == -1 ? "" : $"Fail safe starts left {obj.LeftStarts}";
		}

		private void ErrorMessage(GTFlexLicErrorMessage obj)
		{
			FlexError = obj.Reason;
		}
	}
}
