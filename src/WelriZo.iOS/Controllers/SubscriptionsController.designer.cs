using MonoTouch.Foundation;

namespace WelriZo.iOS
{
    [Register ("SubscriptionsController")]
    partial class SubscriptionsController
    {
        [Outlet]
        MonoTouch.UIKit.UIButton _6monthButton { get; set; }

        [Outlet]
        MonoTouch.UIKit.UIButton _annualButton { get; set; }

        [Outlet]
        MonoTouch.UIKit.UIActivityIndicatorView _indicator { get; set; }

        [Outlet]
        MonoTouch.UIKit.UILabel _textLabel { get; set; }

        [Outlet]
        MonoTouch.UIKit.UIView _view { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (_6monthButton != null) {
                _6monthButton.Dispose ();
                _6monthButton = null;
            }

            if (_annualButton != null) {
                _annualButton.Dispose ();
                _annualButton = null;
            }

            if (_indicator != null) {
                _indicator.Dispose ();
                _indicator = null;
            }

            if (_textLabel != null) {
                _textLabel.Dispose ();
                _textLabel = null;
            }

            if (_view != null) {
                _view.Dispose ();
                _view = null;
            }
        }
    }
}
