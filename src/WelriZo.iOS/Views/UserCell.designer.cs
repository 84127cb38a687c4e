using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace WelriZo.iOS
{
    [Register ("UserCell")]
    partial class UserCell
    {
        [Outlet]
        UIImageView _badge1Label { get; set; }

        [Outlet]
        UIImageView _badge2Label { get; set; }

        [Outlet]
        UIImageView _badge3Label { get; set; }

        [Outlet]
        UIImageView _badge4label { get; set; }

        [Outlet]
        UILabel _nameLabel { get; set; }

        [Outlet]
        UILabel _productsAddedLabel { get; set; }

        [Outlet]
        UIImageView _profileImage { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (_badge1Label != null) {
                _badge1Label.Dispose ();
                _badge1Label = null;
            }

            if (_badge3Label != null) {
                _badge3Label.Dispose ();
                _badge3Label = null;
            }

            if (_badge4label != null) {
                _badge4label.Dispose ();
                _badge4label = null;
            }

            if (_nameLabel != null) {
                _nameLabel.Dispose ();
                _nameLabel = null;
            }

            if (_productsAddedLabel != null) {
                _productsAddedLabel.Dispose ();
                _productsAddedLabel = null;
            }

            if (_profileImage != null) {
                _profileImage.Dispose ();
                _profileImage = null;
            }

            if (_badge2Label != null) {
                _badge2Label.Dispose ();
                _badge2Label = null;
            }
        }
    }
}
