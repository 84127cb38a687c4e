/*
 * Shows one UserActivity in a table cell: a "Reviewed" heading built from activity.Name, the
 * review text, a star rating with its label hidden, the post date and a rounded image. Update
 * binds the activity and requests the image from ImageCache. The callback it passes applies the
 * image only while this cell still shows that activity.
 */
using System;
using System.CodeDom.Compiler;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
    [Register("ReviewedProductCell")]
    public class ReviewedProductCell : UITableViewCell
    {
        private UserActivity _activity;
        private readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();

        public ReviewedProductCell (IntPtr handle) : base (handle)
        {
        }

        [Outlet] UILabel _datePostedLabel { get; set; }

        [Outlet] UIImageView _productImage { get; set; }

        [Outlet] UILabel _productLabel { get; set; }

        [Outlet] RatingView _ratingView { get; set; }

        [Outlet] UILabel _reviewedLabel { get; set; }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            // ClipsToBounds is needed for the rounded corners, so the image content is cut to the
            // 5-point radius.
            _productImage.Layer.CornerRadius = 5;
            _productImage.ClipsToBounds = true;
            _reviewedLabel.Font = _productLabel.Font = Theme.RegularMediumFont;
            _datePostedLabel.Font = Theme.RegularSmallFont;
            _reviewedLabel.TextColor = Theme.DarkGray; 
            _datePostedLabel.TextColor = _productLabel.TextColor = Theme.LightGray;
            _productImage.ContentMode = UIViewContentMode.ScaleAspectFill;
            _productImage.Layer.CornerRadius = 5f;
            _productImage.ClipsToBounds = true;
        }

        public void Update(UserActivity activity)
        {
            _activity = activity;
            // The heading falls back to "Reviewed a Product" when Name is null or empty.
            _reviewedLabel.Text = string.IsNullOrEmpty(activity.Name) ? "Reviewed a Product" : "Reviewed " + activity.Name;
            _productLabel.Text = activity.Review;
            // A missing rating is shown as 0 stars.
            _ratingView.Rating = activity.Rating ?? 0;
            _ratingView.LabelHidden = true;
            // The value LoadImage returns right away is assigned directly, without the placeholder
            // fallback NewsCell uses. The callback's equality check stops a reused cell from
            // showing another activity's image.
            _productImage.Image = _cache.LoadImage (activity, i => {
                                    if (_activity == activity) {
                                        _productImage.Image = i;
                                    }
                                });
            _datePostedLabel.Text = activity.Date.ToShortDateString();
        }

        void ReleaseDesignerOutlets ()
        {
            if (_reviewedLabel != null) {
                _reviewedLabel.Dispose ();
                _reviewedLabel = null;
            }
            if (_productLabel != null) {
                _productLabel.Dispose ();
                _productLabel = null;
            }
            if (_ratingView != null) {
                _ratingView.Dispose ();
                _ratingView = null;
            }
            if (_datePostedLabel != null) {
                _datePostedLabel.Dispose ();
                _datePostedLabel = null;
            }
            if (_productImage != null) {
                _productImage.Dispose ();
                _productImage = null;
            }
        }
    }
}
