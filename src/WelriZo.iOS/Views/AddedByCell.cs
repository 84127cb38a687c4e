/*
 * Table cell showing who added a product and when. AwakeFromNib styles the two labels and the
 * round photo once, after the cell loads from its nib. Update then fills them from a Product each
 * time the cell is bound.
 */
using System;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using System.CodeDom.Compiler;
using MonoTouch;
using System.Drawing;

namespace WelriZo.iOS
{
    [Register ("AddedByCell")]
    public partial class AddedByCell : UITableViewCell
    {
        /// <summary>
        /// Resolved from ServiceContainer when the cell is constructed and used by Update to fetch
        /// the user's thumbnail.
        /// </summary>
        readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();

        public AddedByCell (IntPtr handle) : base (handle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib ();

            _userNameLabel.Font = Theme.BoldMediumFont;
            _userNameLabel.TextColor = Theme.DarkGray;

            _addedOnLabel.Font = Theme.RegularSmallFont;
            _addedOnLabel.TextColor = Theme.LightGray;

            _userImage.ClipsToBounds = true;
            // A 40-point radius makes the photo a circle only when the image view is 80 points
            // square.
            _userImage.Layer.CornerRadius = 40f;
            _userImage.ContentMode = UIViewContentMode.ScaleAspectFill;
        }

        public void Update(Product product)
        {
            // A missing user and a user without a name both show an empty name label.
            if (product.User == null || string.IsNullOrEmpty (product.User.Name)) {
                _userNameLabel.Text = string.Empty;
            }
            else {
                _userNameLabel.Text = product.User.Name;
            }

            _addedOnLabel.Text = product.DateCreated.ToShortDateString();

            // With no user, the image view keeps whatever image it already had.
            if (product.User != null) {
                var image = _cache.LoadImage (
                                product.User.ThumbnailUrl, 
                                i => {
                                    // The callback assigns whatever image it is handed; a non-null
                                    // return value is shown at once below.
                                    _userImage.Image = i;
                                });
                if (image != null) {
                    _userImage.Image = image;
                }
            }
        }
    }
}
