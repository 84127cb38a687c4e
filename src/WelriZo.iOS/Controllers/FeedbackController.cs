/*
 * Lets the user write a subject and message and send them through a FeedbackViewModel resolved
 * from ServiceContainer. Each edit of either text control is copied into the view model, and on
 * each appearance the current text is copied again, so the view model starts in step with the
 * view. The send button checks IsValid first and shows the view model's Error in an alert when the
 * input is invalid. While the send is awaited, input is locked.
 */
using System;
using System.Xml.Serialization;

using MonoTouch.Foundation;
using MonoTouch.UIKit;

using WelriZo.Core;
using WelriZo.Core.ViewModels;
using MonoTouch;

namespace WelriZo.iOS
{
	public partial class FeedbackController : UIViewController
	{
		readonly FeedbackViewModel _feedbackViewModel = ServiceContainer.Resolve<FeedbackViewModel>();

        public FeedbackController(IntPtr handle) : base(handle)
		{
			Title = "Feedback";
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			_titleLabel.Font = Theme.BoldLargeFont;
			_subjectField.Font = _message.Font = Theme.RegularMediumFont;
			_messageBackground.Image = Theme.RowBottom;
			_sendFeedbackButton.SetBackgroundImage(Theme.RedButton, UIControlState.Normal);

			_subjectField.ObserveTextChanged(_ => _feedbackViewModel.Subject = _subjectField.Text);
			_message.ObserveTextChanged(_ => _feedbackViewModel.Message = _message.Text);

			_sendFeedbackButton.TouchUpInside += async delegate
			{
				if (!_feedbackViewModel.IsValid)
				{
					new UIAlertView("Missing Info", _feedbackViewModel.Error, null, "Ok").Show();
					return;
				}
				// Turning off both the whole view and the button keeps a second tap from starting
				// another send while the first is still awaited.
				View.UserInteractionEnabled = _sendFeedbackButton.Enabled = false;
				await _feedbackViewModel.SendFeedback();
				// a sent message is cleared from the view model; show that, and validate again
				_feedbackViewModel.Subject = _subjectField.Text = _feedbackViewModel.Subject;
				_feedbackViewModel.Message = _message.Text = _feedbackViewModel.Message;
				View.UserInteractionEnabled = _sendFeedbackButton.Enabled = true;
			};
		}

		public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);
			_feedbackViewModel.Subject = _subjectField.Text;
			_feedbackViewModel.Message = _message.Text;
		}
	}
}
