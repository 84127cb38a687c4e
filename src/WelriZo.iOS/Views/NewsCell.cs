/*
 * Shows one NewsPost in a table cell: title, date and author, body text, a shortened website label
 * and a photo. Update stores the post in _news and asks ImageCache for its photo. The callback it
 * passes applies the image only while the cell still shows that same post, because reused cells
 * can be rebound before the image arrives. Update also makes sure Website carries a scheme, and
 * both the read-more button and the table's row selection open that value.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
    [Register("NewsCell")]
    public class NewsCell : UITableViewCell
    {
        private NewsPost _news;
        private readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();

        public NewsCell (IntPtr handle) : base (handle)
        {

        }

        public string Website {
            get;
            set;
        }

        [Outlet] UILabel _dateLabel { get; set; }

        [Outlet] UIImageView _newsImage { get; set; }

        [Outlet] UILabel _newsImageLabel { get; set; }

        [Outlet] UILabel _newsTextLabel { get; set; }

        [Outlet] UIButton _readMoreButton { get; set; }

        [Outlet] UILabel _websiteLabel { get; set; }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();

            _newsImageLabel.Font = _readMoreButton.Font = Theme.BoldLargeFont;
            _websiteLabel.Font = _dateLabel.Font = Theme.RegularMediumFont;
            _newsTextLabel.Font = Theme.NewsSmallFont;
            _newsTextLabel.TextColor = _dateLabel.TextColor = Theme.LightGray;
            _readMoreButton.Font = Theme.BoldMediumFont;
            _readMoreButton.SetTitleColor (Theme.DarkGray, UIControlState.Normal);
            _readMoreButton.SetBackgroundImage (Theme.NewsButton, UIControlState.Normal);
            _websiteLabel.TextColor = Theme.DarkGray;
            // Nothing happens until Update has bound a post, so a tap on an unbound cell opens
            // nothing.
            _readMoreButton.TouchUpInside += (sender, e) => {
                if (_news == null) {
                    return;
                }
                try {
                    UIApplication.SharedApplication.OpenUrl( NSUrl.FromString(Website) );
                } catch (Exception ex) {
                    Logger.Log("Error opening Url", ex);
                    var alert = new UIAlertView ("Oops!", "Something went wrong, try again later.", null, "Ok");
                    alert.Show ();
                }
            };
        }

        public void Update(NewsPost news)
        {
            _news = news;
            // The callback compares the captured post with _news. A late image for a post this
            // cell no longer shows is therefore dropped.
            var image = _cache.LoadImage (news.PhotoUrl,
                            i => {
                                if (news == _news) {
                                    _newsImage.Image = i;
                                }
                            }
            );
            // When LoadImage returns null, a placeholder image is shown until the callback
            // supplies the photo.
            _newsImage.Image = image ?? Theme.BackgroundColorImage;
            _newsImageLabel.Text = news.Title ?? string.Empty;
            _dateLabel.Text = news.Date.ToShortDateString () + " by " + news.Author;
            if (!string.IsNullOrEmpty (news.Website)) {
                string newsLink = news.Website;
                if (news.Website.Contains ("https://")) {
                    newsLink = newsLink.Replace ("https://", string.Empty);
                } else if (news.Website.Contains ("http://")) {
                    newsLink = newsLink.Replace ("http://", string.Empty);
                }
                if (news.Website.Contains ("www.")) {
                    newsLink = newsLink.Replace ("www.", string.Empty);
                }
                _websiteLabel.Text = newsLink;
            } else {
                _websiteLabel.Text = string.Empty;
            }
            _newsTextLabel.Text = news.Text ?? string.Empty;
            Website = news.Website;
            if (!string.IsNullOrEmpty(Website) && !Website.StartsWith("http://") && ! Website.StartsWith("https://")) {
                Website = "http://" + Website;
            }
        }

        void ReleaseDesignerOutlets ()
        {
            if (_dateLabel != null) {
                _dateLabel.Dispose ();
                _dateLabel = null;
            }
            if (_newsImage != null) {
                _newsImage.Dispose ();
                _newsImage = null;
            }
            if (_newsImageLabel != null) {
                _newsImageLabel.Dispose ();
                _newsImageLabel = null;
            }
            if (_newsTextLabel != null) {
                _newsTextLabel.Dispose ();
                _newsTextLabel = null;
            }
            if (_readMoreButton != null) {
                _readMoreButton.Dispose ();
                _readMoreButton = null;
            }
            if (_websiteLabel != null) {
                _websiteLabel.Dispose ();
                _websiteLabel = null;
            }
        }
    }
}
