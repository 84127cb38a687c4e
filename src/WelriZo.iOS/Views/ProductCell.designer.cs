using MonoTouch.Foundation;

namespace WelriZo.iOS
{
	[Register("ProductCell")]
	partial class ProductCell
	{
		[Outlet]
		MonoTouch.UIKit.UILabel _availability { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _category { get; set; }

		[Outlet]
		MonoTouch.UIKit.UILabel _name { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIImageView _photo { get; set; }

		[Outlet]
		RatingView _rating { get; set; }

		[Outlet]
		MonoTouch.UIKit.UIImageView _ribbon { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (_category != null)
			{
				_category.Dispose();
				_category = null;
			}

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

			if (_rating != null)
			{
				_rating.Dispose();
				_rating = null;
			}

			if (_ribbon != null)
			{
				_ribbon.Dispose();
				_ribbon = null;
			}

			if (_availability != null)
			{
				_availability.Dispose();
				_availability = null;
			}
		}
	}
}
