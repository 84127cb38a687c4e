using MonoTouch.Foundation;
using System.CodeDom.Compiler;

namespace WelriZo.iOS
{
	partial class ProductController
	{
		[Outlet]
		MonoTouch.UIKit.UIImageView _backgroundImage { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _pendingApprovalLabel { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIView _popUp { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _popUpLabel { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _productLabel { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIButton _qualityButton { get; set; }

		[Outlet]
		RatingView _ratingView { get; set; }

		[Outlet]
		MonoTouch.UIKit.UITableView _tableView { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _tapToExitLabel { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (_backgroundImage != null) {
				_backgroundImage.Dispose ();
				_backgroundImage = null;
			}

			if (_pendingApprovalLabel != null) {
				_pendingApprovalLabel.Dispose ();
				_pendingApprovalLabel = null;
			}

			if (_popUp != null) {
				_popUp.Dispose ();
				_popUp = null;
			}

			if (_popUpLabel != null) {
				_popUpLabel.Dispose ();
				_popUpLabel = null;
			}

			if (_productLabel != null) {
				_productLabel.Dispose ();
				_productLabel = null;
			}

			if (_qualityButton != null) {
				_qualityButton.Dispose ();
				_qualityButton = null;
			}

			if (_ratingView != null) {
				_ratingView.Dispose ();
				_ratingView = null;
			}

			if (_tableView != null) {
				_tableView.Dispose ();
				_tableView = null;
			}

			if (_tapToExitLabel != null) {
				_tapToExitLabel.Dispose ();
				_tapToExitLabel = null;
			}
		}
	}
}
