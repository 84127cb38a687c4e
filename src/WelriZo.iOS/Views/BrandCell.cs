/*
 * Table cell that shows one brand's name, a subtitle line and a rounded photo. AwakeFromNib styles
 * the outlets once after the cell loads from its nib. Update fills them for a brand and may run
 * again when the cell is reused. The photo comes through the shared ImageCache, and its callback
 * only applies if the cell still shows the same brand.
 */
using System;
using WelriZo.Core;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
    public partial class BrandCell : UITableViewCell
    {
        private Brand _brand;
        private readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();

        public BrandCell(IntPtr handle) : base (handle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            _brandLabel.TextColor = Theme.DarkGray;
            _brandLabel.Font = Theme.BoldSearchFont;
            _nearbyLabel.TextColor = Theme.LightGray;
            _nearbyLabel.Font = Theme.SearchFont;
            _brandImage.Layer.CornerRadius = 5f;
            _brandImage.ClipsToBounds = true;
            _brandImage.ContentMode = UIViewContentMode.ScaleAspectFill;
        }

        public void Update(Brand brand, Boolean isFromProductScreen)
        {
            // Remembering the current brand lets the image callback tell whether the cell has
            // since been reused.
            _brand = brand;
            _brandLabel.Text = brand.Name;

            if (isFromProductScreen)
            {
                _nearbyLabel.Text = "View all products by this brand";
                _nearbyLabel.Font = Theme.BoldSmallFont;
            }
            else
            {
                _nearbyLabel.Text = brand.AvailabilityString;
            }

            // Whatever LoadImage returns is shown at once; a later callback replaces it only for
            // the matching brand.
            _brandImage.Image = _cache.LoadImage(brand.PhotoUrl, i =>
                {
                    if (_brand == brand) {
                        _brandImage.Image = i;
                    }
                });

        }
    }
}
