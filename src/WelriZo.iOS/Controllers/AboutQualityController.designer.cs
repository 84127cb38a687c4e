using MonoTouch.Foundation;

namespace WelriZo.iOS
{
	partial class AboutQualityController
	{
		[Outlet]
		MonoTouch.UIKit.UIImageView _avoidBackground { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIButton _avoidButton { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _avoidLabel { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIImageView _bestBackground { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIButton _bestButton { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _bestLabel { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIBarButtonItem _closeButton { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIImageView _goodBackground { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIButton _goodButton { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _goodLabel { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (_bestButton != null)
			{
				_bestButton.Dispose();
				_bestButton = null;
			}

			if (_bestBackground != null)
			{
				_bestBackground.Dispose();
				_bestBackground = null;
			}

			if (_bestLabel != null)
			{
				_bestLabel.Dispose();
				_bestLabel = null;
			}

			if (_goodButton != null)
			{
				_goodButton.Dispose();
				_goodButton = null;
			}

			if (_goodBackground != null)
			{
				_goodBackground.Dispose();
				_goodBackground = null;
			}

			if (_goodLabel != null)
			{
				_goodLabel.Dispose();
				_goodLabel = null;
			}

			if (_avoidButton != null)
			{
				_avoidButton.Dispose();
				_avoidButton = null;
			}

			if (_avoidBackground != null)
			{
				_avoidBackground.Dispose();
				_avoidBackground = null;
			}

			if (_avoidLabel != null)
			{
				_avoidLabel.Dispose();
				_avoidLabel = null;
			}

			if (_closeButton != null)
			{
				_closeButton.Dispose();
				_closeButton = null;
			}
		}
	}
}
