/*
 * Table cell for one product: name, brand availability, brand name, star rating with review count,
 * a ribbon for Best or Good quality, and a photo from the image cache. AwakeFromNib styles the
 * views once, and Update refills them each time the cell is reused.
 */
using System;
using WelriZo.Core;
using WelriZo.Core.Data;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace WelriZo.iOS
{
	public partial class ProductCell : UITableViewCell
	{
		private readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();

		private Product _product;

		public ProductCell(IntPtr handle) : base(handle)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			_name.TextColor = Theme.DarkGray;
			_name.Font = Theme.BoldSmallFont;

			_availability.TextColor = _category.TextColor = Theme.LightGray;
			_category.Font = Theme.BoldSmallFont;

			_availability.Font = Theme.RegularSmallFont;

			_photo.ContentMode = UIViewContentMode.ScaleAspectFill;
			_photo.Layer.CornerRadius = 5;
			_photo.ClipsToBounds = true;
		}

		public void Update(Product product)
		{
			// Cleared first so a reused cell never keeps the previous product's ribbon; any
			// quality other than Best or Good shows none.
			_ribbon.Image = null;
			if (product.Quality.HasValue)
			{
				switch (product.Quality.Value)
				{
					case Quality.Best:
						_ribbon.Image = Theme.BestRibbon;
						break;

					case Quality.Good:
						_ribbon.Image = Theme.GoodRibbon;
						break;
				}
			}

			_product = product;

			_name.Text = product.Name;
			_availability.Text = product.Brand.AvailabilityString;
			_category.Text = product.BrandName;
			_rating.Rating = product.Rating;
			// A null review array counts as zero ratings.
			_rating.NumberOfRatings = product.Reviews == null ? 0 : product.Reviews.Length;
			// Using a callback for cache misses, since we're really more interested in displaying products quickly than photos
			_photo.Image = _cache.LoadImage(product, image =>
			{
				// The cell may have been reused for another product before the image arrived, so
				// the photo is applied only if it still shows this one.
				if (product == _product)
				{
					_photo.Image = image;
				}
			});
		}
	}
}
