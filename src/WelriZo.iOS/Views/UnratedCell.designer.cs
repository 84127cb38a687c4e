using MonoTouch.Foundation;
using System.CodeDom.Compiler;

namespace WelriZo.iOS
{
    partial class UnratedCell
    {
        [Outlet]
        MonoTouch.UIKit.UIImageView _arrow { get; set; }

        [Outlet]
        MonoTouch.UIKit.UIImageView _bubble { get; set; }

        [Outlet]
        MonoTouch.UIKit.UIImageView _frame { get; set; }

        [Outlet]
        MonoTouch.UIKit.UIActivityIndicatorView _indicator { get; set; }

        [Outlet]
        MonoTouch.UIKit.UIImageView _photo { get; set; }

        [Outlet]
        MonoTouch.UIKit.UIButton _post { get; set; }

        [Outlet]
        MonoTouch.UIKit.UILabel _rateLabel { get; set; }

        [Outlet]
        RatingButtonView _ratingView { get; set; }

        [Outlet]
        MonoTouch.UIKit.UITextView _textView { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (_arrow != null) {
                _arrow.Dispose ();
                _arrow = null;
            }

            if (_bubble != null) {
                _bubble.Dispose ();
                _bubble = null;
            }

            if (_frame != null) {
                _frame.Dispose ();
                _frame = null;
            }

            if (_photo != null) {
                _photo.Dispose ();
                _photo = null;
            }

            if (_post != null) {
                _post.Dispose ();
                _post = null;
            }

            if (_rateLabel != null) {
                _rateLabel.Dispose ();
                _rateLabel = null;
            }

            if (_ratingView != null) {
                _ratingView.Dispose ();
                _ratingView = null;
            }

            if (_textView != null) {
                _textView.Dispose ();
                _textView = null;
            }

            if (_indicator != null) {
                _indicator.Dispose ();
                _indicator = null;
            }
        }
    }
}
