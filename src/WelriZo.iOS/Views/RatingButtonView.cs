/*
 * Draws a row of five star buttons that both show and set a rating. Tapping star n sets Rating to
 * n, so taps give values from 1 to 5. The Rating setter repaints through Update and then raises
 * RatingChanged. Update picks a filled or empty image for each star and calls LayoutSubviews,
 * which centres the row in the view's frame using the filled star's size.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace WelriZo.iOS
{
    [Register("RatingButtonView")]
    public class RatingButtonView : UIView
    {
        private const float Spacing = 5f;

        private UIButton _star1;
        private UIButton _star2;
        private UIButton _star3;
        private UIButton _star4;
        private UIButton _star5;

        /// <summary>
        /// The event starts with an empty handler, so invoking it in the Rating setter never finds
        /// a null delegate.
        /// </summary>
        public event EventHandler RatingChanged = new EventHandler((a,b) => {});

        private UIImage _filledStar = Theme.BigRedStar;
        private UIImage _emptyStar = Theme.BigWhiteStar;
        private int _rating = 0;

        public RatingButtonView ()
        {
            Initialize ();
        }

        public RatingButtonView (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        public UIImage FilledStar {
            get { return _filledStar; }
            set { _filledStar = value; }
        }

        public UIImage EmptyStar {
            get { return _emptyStar; }
            set { _emptyStar = value; }
        }

        public int Rating {
            get { return _rating; }
            set {
                // There is no range check: any value is stored, and the event fires even when the
                // value has not changed.
                _rating = value;
                Update ();
                RatingChanged(this, EventArgs.Empty);
            }
        }

        
        /// <summary>
        /// Both constructors run this, so the buttons exist before Rating or layout is used. The
        /// final Update paints all five stars empty, because _rating starts at 0.
        /// </summary>
        void Initialize ()
        {
            BackgroundColor = UIColor.Clear;
            _star1 = UIButton.FromType (UIButtonType.Custom);
            AddSubview(_star1);
            _star2 = UIButton.FromType (UIButtonType.Custom);
            AddSubview(_star2);
            _star3 = UIButton.FromType (UIButtonType.Custom);
            AddSubview(_star3);
            _star4 = UIButton.FromType (UIButtonType.Custom);
            AddSubview(_star4);
            _star5 = UIButton.FromType (UIButtonType.Custom);
            AddSubview(_star5);
            _star1.TouchUpInside += (sender, e) => { Rating = 1; };
            _star2.TouchUpInside += (sender, e) => { Rating = 2; };
            _star3.TouchUpInside += (sender, e) => { Rating = 3; };
            _star4.TouchUpInside += (sender, e) => { Rating = 4; };
            _star5.TouchUpInside += (sender, e) => { Rating = 5; };
            Update();
        }

        public override void LayoutSubviews ()
        {
            base.LayoutSubviews ();

            // The Theme defaults are restored if a caller assigned null, because the layout below
            // reads FilledStar.Size.
            if (FilledStar == null) {
                FilledStar = Theme.BigRedStar;
            }
            if (EmptyStar == null) {
                EmptyStar = Theme.BigWhiteStar;
            }

            var starSize = FilledStar.Size;

            float y = (Frame.Height - starSize.Height) / 2f;
            // This centres five stars plus four gaps. For example, with a 200-wide frame and
            // 30-wide stars, the row is 170 wide and x starts at 15. The stars then sit at 15, 50,
            // 85, 120 and 155.
            float x = (Frame.Width - (starSize.Width * 5f + 4f * Spacing)) / 2f;

            RectangleF r = new RectangleF(x,y,starSize.Width,starSize.Height);
            _star1.Frame = r;
            x += starSize.Width + Spacing;

            r = new RectangleF(x,y,starSize.Width,starSize.Height);
            _star2.Frame = r;
            x += starSize.Width + Spacing;

            r = new RectangleF(x,y,starSize.Width,starSize.Height);
            _star3.Frame = r;
            x += starSize.Width + Spacing;

            r = new RectangleF(x,y,starSize.Width,starSize.Height);
            _star4.Frame = r;
            x += starSize.Width + Spacing;

            r = new RectangleF(x,y,starSize.Width,starSize.Height);
            _star5.Frame = r;
            x += starSize.Width + Spacing;
        }

        void Update ()
        {
            // Star k is filled when _rating is greater than k-1. A rating of 3 fills stars 1 to 3
            // and leaves 4 and 5 empty. A rating of 0 or less leaves every star empty, and 5 or
            // more fills them all.
            _star1.SetImage (_rating > 0 ? FilledStar : EmptyStar, UIControlState.Normal);
            _star2.SetImage (_rating > 1 ? FilledStar : EmptyStar, UIControlState.Normal);
            _star3.SetImage (_rating > 2 ? FilledStar : EmptyStar, UIControlState.Normal);
            _star4.SetImage (_rating > 3 ? FilledStar : EmptyStar, UIControlState.Normal);
            _star5.SetImage (_rating > 4 ? FilledStar : EmptyStar, UIControlState.Normal);

            LayoutSubviews();
        }

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
