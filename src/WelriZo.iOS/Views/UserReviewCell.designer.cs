using MonoTouch.Foundation;
using System.CodeDom.Compiler;

namespace WelriZo.iOS
{
    partial class UserReviewCell
    {
        [Outlet]
        RatingView _ratingView { get; set; }

        [Outlet]
        MonoTouch.UIKit.UILabel _reviewLabel { get; set; }

        [Outlet]
        MonoTouch.UIKit.UIImageView _userImage { get; set; }

        [Outlet]
        MonoTouch.UIKit.UILabel _userNameLabel { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (_ratingView != null) {
                _ratingView.Dispose ();
                _ratingView = null;
            }

            if (_reviewLabel != null) {
                _reviewLabel.Dispose ();
                _reviewLabel = null;
            }

            if (_userImage != null) {
                _userImage.Dispose ();
                _userImage = null;
            }

            if (_userNameLabel != null) {
                _userNameLabel.Dispose ();
                _userNameLabel = null;
            }
        }
    }
}
