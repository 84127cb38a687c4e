using System.Xml.Serialization;

using MonoTouch.Foundation;
using MonoTouch.UIKit;

using WelriZo.Core;
using WelriZo.Core.ViewModels;
using MonoTouch;

namespace WelriZo.iOS
{
	[Register ("FeedbackController")]
	partial class FeedbackController
	{
		[Outlet]
		MonoTouch.UIKit.UITextView _message { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIImageView _messageBackground { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIButton _sendFeedbackButton { get; set; }

		[Outlet]
		MonoTouch.UIKit.UITextField _subjectField { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _subLabel { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _titleLabel { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIView _view { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (_message != null) {
				_message.Dispose ();
				_message = null;
			}

			if (_messageBackground != null) {
				_messageBackground.Dispose ();
				_messageBackground = null;
			}

			if (_sendFeedbackButton != null) {
				_sendFeedbackButton.Dispose ();
				_sendFeedbackButton = null;
			}

			if (_subjectField != null) {
				_subjectField.Dispose ();
				_subjectField = null;
			}

			if (_subLabel != null) {
				_subLabel.Dispose ();
				_subLabel = null;
			}

			if (_titleLabel != null) {
				_titleLabel.Dispose ();
				_titleLabel = null;
			}

			if (_view != null) {
				_view.Dispose ();
				_view = null;
			}
		}
	}
}
