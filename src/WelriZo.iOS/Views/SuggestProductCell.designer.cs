using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using Xamarin.Media;

namespace WelriZo.iOS
{
	[Register ("SuggestProductCell")]
	partial class SuggestProductCell
	{
		[Outlet]
		private MonoTouch.UIKit.UIButton _button { get; set; }

		[Outlet]
		private MonoTouch.UIKit.UILabel _message { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (_button != null) {
				_button.Dispose ();
				_button = null;
			}

			if (_message != null) {
				_message.Dispose ();
				_message = null;
			}
		}
	}
}
