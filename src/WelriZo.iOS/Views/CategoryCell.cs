/*
 * Table cell that shows a category's name and photo, styled once when it is loaded from its nib.
 * Update stores the category and fills the views. Tapping the quality button then records that
 * category's Id on the shared ProductViewModel, so Update must run first for the button to have
 * any effect.
 */
using System;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	public partial class CategoryCell : UITableViewCell
	{
		private readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();
		private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();
		private Category _category;

		public CategoryCell(IntPtr handle) : base(handle)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			_quality.SetBackgroundImage(Theme.GrayButton, UIControlState.Normal);
			_quality.SetTitleColor(UIColor.White, UIControlState.Normal);

			_name.TextColor = Theme.DarkGray;
			_name.Font = Theme.BoldMediumFont;

			_quality.Font = Theme.BoldSmallFont;

			_photo.ContentMode = UIViewContentMode.ScaleAspectFill;
			_photo.Layer.CornerRadius = 10;
			_photo.ClipsToBounds = true;

			_quality.TouchDown += (sender, args) =>
			{
				// Touches before any Update are ignored.
				if (_category == null) return;

				_productViewModel.QualityCategoryId = _category.Id;
			};
		}

		public void Update(Category category)
		{
			_category = category;

			_name.Text = category.Name;
			_photo.Image = _cache.LoadImage(category);
		}
	}
}
