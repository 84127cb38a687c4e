using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace WelriZo.iOS
{
    [Register ("BrandCell")]
    partial class BrandCell
    {
        [Outlet]
        UIImageView _brandImage { get; set; }

        [Outlet]
        UILabel _brandLabel { get; set; }

        [Outlet]
        UILabel _nearbyLabel { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (_brandLabel != null) {
                _brandLabel.Dispose ();
                _brandLabel = null;
            }

            if (_nearbyLabel != null) {
                _nearbyLabel.Dispose ();
                _nearbyLabel = null;
            }

            if (_brandImage != null) {
                _brandImage.Dispose ();
                _brandImage = null;
            }
        }
    }
}
