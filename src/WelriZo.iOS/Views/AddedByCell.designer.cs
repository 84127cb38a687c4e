using MonoTouch.Foundation;
using System.CodeDom.Compiler;

namespace WelriZo.iOS
{
    partial class AddedByCell
    {
        [Outlet]
        MonoTouch.UIKit.UILabel _addedOnLabel { get; set; }

        [Outlet]
        MonoTouch.UIKit.UIImageView _userImage { get; set; }

        [Outlet]
        MonoTouch.UIKit.UILabel _userNameLabel { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (_userNameLabel != null) {
                _userNameLabel.Dispose ();
                _userNameLabel = null;
            }

            if (_addedOnLabel != null) {
                _addedOnLabel.Dispose ();
                _addedOnLabel = null;
            }

            if (_userImage != null) {
                _userImage.Dispose ();
                _userImage = null;
            }
        }
    }
}
