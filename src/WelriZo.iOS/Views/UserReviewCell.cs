/*
 * Table cell showing one review: the reviewer's photo and name, the star rating and the text.
 * AwakeFromNib styles the views once, Update binds a Review, and GetHeight measures the row height
 * for a review using this cell's label font and width.
 */
using System;
using System.Linq;
using WelriZo.Core;
using WelriZo.Core.Data;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch;
using System.Drawing;

namespace WelriZo.iOS
{
    [Register ("UserReviewCell")]
    public partial class UserReviewCell : UITableViewCell
    {
        readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();

        public UserReviewCell (IntPtr handle) : base (handle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib ();

            _userImage.ClipsToBounds = true;
            _userImage.Layer.CornerRadius = 40f;
            _userImage.ContentMode = UIViewContentMode.ScaleAspectFill;
            // Only the stars are shown; the rating view's own label is hidden.
            _ratingView.LabelHidden = true;
            _ratingView.Rating = 0f;

            _userNameLabel.TextColor = Theme.LightGray;
            _userNameLabel.Font = Theme.BoldSmallFont;
        }

        /// <summary>
        /// Needs a cell already loaded from its nib, since it measures with _reviewLabel's font,
        /// width and Y.
        /// </summary>
        public float GetHeight(Review review)
        {
            if (string.IsNullOrEmpty (review.Text)) {
                // Reviews with no text get the minimum row height.
                return 150f;
            }

            var sizeNeeded = base.StringSize (review.Text, _reviewLabel.Font, new SizeF(_reviewLabel.Frame.Width, float.MaxValue), UILineBreakMode.WordWrap);
            // Text height plus the label's top offset plus 20 points of padding, never below 150.
            // For example, 60 + 40 + 20 = 120 becomes 150, while 200 + 40 + 20 gives 260.
            return Math.Max (sizeNeeded.Height + _reviewLabel.Frame.Y + 20f, 150f);
        }

        public void Update(Review review)
        {
            // A missing user or an empty thumbnail URL falls back to the default profile image.
            if (review.User == null) {
                _userImage.Image = Theme.DefaultUserProfile;
                _userNameLabel.Text = string.Empty;
            }
            else {
                if (!string.IsNullOrEmpty (review.User.ThumbnailUrl)) {
                    var image = _cache.LoadImage (review.User.ThumbnailUrl, i => {
                        // The callback assigns whatever image it is handed; a non-null return
                        // value is shown at once below.
                        _userImage.Image = i;
                    });
                    if (image != null) {
                        _userImage.Image = image;
                    }
                }
                else {
                    _userImage.Image = Theme.DefaultUserProfile;
                }
                _userNameLabel.Text = review.User.Name;
            }

            _ratingView.Rating = review.Rating;
            _reviewLabel.Text = review.Text;
        }
    }
}
