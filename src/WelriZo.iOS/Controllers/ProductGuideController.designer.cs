using System.Xml.Serialization;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core.Data;
using WelriZo.Core;
using WelriZo.Core.ViewModels;
using MonoTouch;

namespace WelriZo.iOS
{
	[Register ("ProductGuideController")]
	partial class ProductGuideController
	{
		[Outlet]
		MonoTouch.UIKit.UIButton _nextButton { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIScrollView _scrollView { get; set; }

		[Outlet]
		MonoTouch.UIKit.UITextView _textView { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (_nextButton != null) {
				_nextButton.Dispose ();
				_nextButton = null;
			}

			if (_textView != null) {
				_textView.Dispose ();
				_textView = null;
			}

			if (_scrollView != null) {
				_scrollView.Dispose ();
				_scrollView = null;
			}
		}
	}
}
