using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch;


namespace WelriZo.iOS
{
	[Register ("AboutTextCell")]
	partial class AboutTextCell
	{
		[Outlet]
		MonoTouch.UIKit.UILabel _aboutText { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIButton _memberButton { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (_aboutText != null) {
				_aboutText.Dispose ();
				_aboutText = null;
			}

			if (_memberButton != null) {
				_memberButton.Dispose ();
				_memberButton = null;
			}
		}
	}
}
