using MonoTouch.Foundation;

namespace WelriZo.iOS
{
	[Register("CategoryCell")]
	partial class CategoryCell
	{
		[Outlet]
		MonoTouch.UIKit.UILabel _name { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIImageView _photo { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIButton _quality { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (_name != null)
			{
				_name.Dispose();
				_name = null;
			}

			if (_photo != null)
			{
				_photo.Dispose();
				_photo = null;
			}

			if (_quality != null)
			{
				_quality.Dispose();
				_quality = null;
			}
		}
	}
}
