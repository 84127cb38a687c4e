/*
 * Table cell that shows a user's name, city and state, a round profile photo and up to four badge
 * images. AwakeFromNib sets label fonts and colours once. Update fills everything for one user and
 * may run again on a reused cell. The photo loads through the shared ImageCache, with a default
 * image shown until a loaded one arrives.
 */
using System;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
    public partial class UserCell : UITableViewCell
    {
        private User _user;
        private readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();

        public UserCell(IntPtr handle) : base (handle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            _nameLabel.TextColor = Theme.DarkGray;
            _nameLabel.Font = Theme.BoldMediumFont;
            _productsAddedLabel.TextColor = Theme.LightGray;
            _productsAddedLabel.Font = Theme.RegularMediumFont;
        }

        public void Update(User user)
        {
            // The image callback checks this field, so a late image for an earlier user is
            // dropped.
            _user = user;
            _nameLabel.Text = user.Name;
            _productsAddedLabel.Text = String.Format("{0}, {1}", user.City, user.State);

            var image = _cache.LoadImage(user.ThumbnailUrl, i =>
                {
                    if (user == _user) {
                        _profileImage.Image = i;
                    }
                });
            // A null result from the cache shows the default profile picture until the callback
            // supplies an image.
            _profileImage.Image = image ?? Theme.DefaultUserProfile;
            _profileImage.ClipsToBounds = true;
            _profileImage.Layer.CornerRadius = 40f;
            _profileImage.ContentMode = UIViewContentMode.ScaleAspectFill;

            // Clearing all four badges first keeps a reused cell from showing the previous user's
            // badges.
            _badge1Label.Image = _badge2Label.Image = _badge3Label.Image = _badge4label.Image = null;
            if (_user.Badges != null)
            {

                // A count from 1 to 9 picks the plain badge and 10 or more the ten badge; for
                // example, 3 locations gives LocationBadge, and zero or less gives none.
                if (_user.Badges.Locations > 0 && _user.Badges.Locations < 10)
                {
                    _badge3Label.Image = Theme.LocationBadge;

                }
                else if (_user.Badges.Locations >= 10)
                {
                    _badge3Label.Image = Theme.LocationTenBadge;
                }

                if (_user.Badges.Reviews > 0 && _user.Badges.Reviews < 10)
                {
                    _badge1Label.Image = Theme.StarBadge;
                }
                else if (_user.Badges.Reviews >= 10)
                {
                    _badge1Label.Image = Theme.StarTenBadge;
                }

                // Products use a lower threshold: 4 gives BottleBadge and 5 gives BottleFiveBadge.
                if (_user.Badges.Products > 0 && _user.Badges.Products < 5)
                {
                    _badge2Label.Image = Theme.BottleBadge;
                }
                else if (_user.Badges.Products >= 5)
                {
                    _badge2Label.Image = Theme.BottleFiveBadge;
                }

                if (_user.Badges.Pro)
                {
                    _badge4label.Image = Theme.ProBadge;
                }
            }
            
        }
    }
}
