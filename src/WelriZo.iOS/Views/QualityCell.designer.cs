using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using MonoTouch;
using WelriZo.Core.ViewModels;
using WelriZo.Core.Data;


namespace WelriZo.iOS
{
	[Register ("QualityCell")]
	partial class QualityCell
	{
		[Outlet]
		MonoTouch.UIKit.UIImageView _cellBackground { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIButton _qualityButton { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _qualityTextLabel { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (_cellBackground != null) {
				_cellBackground.Dispose ();
				_cellBackground = null;
			}

			if (_qualityButton != null) {
				_qualityButton.Dispose ();
				_qualityButton = null;
			}

			if (_qualityTextLabel != null) {
				_qualityTextLabel.Dispose ();
				_qualityTextLabel = null;
			}
		}
	}
}
