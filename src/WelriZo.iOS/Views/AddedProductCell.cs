/*
 * A table cell for an activity that added a brand or product, showing a label, the posting date
 * and an image. Update stores the activity and asks the shared ImageCache for the image. The image
 * may arrive later through the callback. Because table cells are reused, the callback applies the
 * image only if the cell still shows that same activity.
 */
using System;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
    [Register("AddedProductCell")]
    public class AddedProductCell : UITableViewCell
    {
        private UserActivity _activity;
        /// <summary>
        /// Resolved when the cell is constructed, so ImageCache must already be registered in
        /// ServiceContainer, or Resolve throws.
        /// </summary>
        private readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();

        public AddedProductCell (IntPtr handle) : base (handle)
        {
        }

        [Outlet] UILabel _addedLabel { get; set; }

        [Outlet] UILabel _datePostedLabel { get; set; }

        [Outlet] UIImageView _productImage { get; set; }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            // Outlets are connected by the time AwakeFromNib runs, so styling happens here and not
            // in the constructor.
            _addedLabel.Font = Theme.RegularMediumFont;
            _datePostedLabel.Font = Theme.RegularSmallFont;
            _addedLabel.TextColor = Theme.DarkGray;
            _datePostedLabel.TextColor = Theme.LightGray;
            _productImage.ContentMode = UIViewContentMode.ScaleAspectFill;
            _productImage.Layer.CornerRadius = 5f;
            _productImage.ClipsToBounds = true;
        }

        public void Update(UserActivity activity)
        {
            _activity = activity;
            // An AddBrand activity with no name reads "Added a Brand". Any activity named "Oat
            // Bars" reads "Added Oat Bars".
            var kind = activity.Type == ActivityType.AddBrand ? "a Brand" : "a Product";
            _addedLabel.Text = string.IsNullOrEmpty(activity.Name) ? "Added " + kind : "Added " + activity.Name;
            _productImage.Image = _cache.LoadImage (activity, i => {
                                    // Compares by reference to the activity last passed to Update,
                                    // so a late image for a previous activity is dropped.
                                    if (_activity == activity) {
                                        _productImage.Image = i;
                                    }
                                });
            _datePostedLabel.Text = activity.Date.ToShortDateString();
        }
    }
}
