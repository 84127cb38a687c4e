/*
 * Custom view that draws five star images side by side, followed by a label showing the number of
 * ratings in parentheses. Both constructors build the subviews through Initialize. Setting Rating
 * or NumberOfRatings calls Update, which picks a filled or empty image for each star and then lays
 * everything out again. FilledStar and EmptyStar fall back to theme images at layout time, and the
 * filled star's size sets every star frame.
 */
using System;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using System.Drawing;

namespace WelriZo.iOS
{
	[Register("RatingView")]
	public class RatingView : UIView
	{
		const float Spacing = 5.0F;

		private UIImageView _star1;
		private UIImageView _star2;
		private UIImageView _star3;
		private UIImageView _star4;
		private UIImageView _star5;
		private UILabel _label;

		private UIImage _filledStar;
		private UIImage _emptyStar;

		private float _rating = 0;
		private int _numberOfRatings = 0;

		public RatingView() : base()
		{
			Initialize();
		}

		public RatingView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		#region Properties

		public UIImage FilledStar
		{
			set
			{
				_filledStar = value;
			}
			get
			{
				return _filledStar;
			}
		}

		public UIImage EmptyStar
		{
			set
			{
				_emptyStar = value;
			}
			get
			{
				return _emptyStar;
			}
		}

		public bool LabelHidden
		{
			set
			{
				_label.Hidden = value;
			}
			get
			{
				return _label.Hidden;
			}
		}

		public UIColor TextColor
		{
			set
			{
				_label.TextColor = value;
			}
			get
			{
				return _label.TextColor;
			}
		}

		public float Rating
		{
			set
			{
				_rating = value;
				Update();
			}
			get
			{
				return _rating;
			}
		}

		public int NumberOfRatings
		{
			set
			{
				_numberOfRatings = value;
				Update();
			}
			get
			{
				return _numberOfRatings;
			}
		}

		#endregion

		private void Initialize()
		{
			BackgroundColor = UIColor.Clear;

			_star1 = new UIImageView();
			this.AddSubview(_star1);

			_star2 = new UIImageView();
			this.AddSubview(_star2);

			_star3 = new UIImageView();
			this.AddSubview(_star3);

			_star4 = new UIImageView();
			this.AddSubview(_star4);

			_star5 = new UIImageView();
			this.AddSubview(_star5);

			_label = new UILabel(new RectangleF(0, 0, Frame.Width, 32.0F))
			{
				BackgroundColor = UIColor.Clear,
				TextColor = Theme.MediumGray,
				Font = Theme.BoldSmallFont,
			};
			this.AddSubview(_label);
			// Update ends by calling LayoutSubviews, which assigns the theme star images if none
			// were set.
			Update();
		}

		public override void LayoutSubviews()
		{
			base.LayoutSubviews();

			// Defaults are applied lazily here, so any images set before the first layout are
			// kept.
			if (FilledStar == null) FilledStar = Theme.RedStar;
			if (EmptyStar == null) EmptyStar = Theme.GrayStar;

			float x = 0f;
			float y = 0f;

			// Stars are vertically centred and placed left to right, each advanced by its width
			// plus Spacing. For example, a 12-point star gives x positions 0, 17, 34, 51 and 68,
			// and the label then starts at 85.
			SizeF starSize = FilledStar.Size;
			y = (Frame.Height - starSize.Height) / 2.0F;
			RectangleF starFrame = new RectangleF(x, y, starSize.Width, starSize.Height);
			_star1.Frame = starFrame;
			x += starSize.Width + Spacing;

			starFrame = new RectangleF(x, y, starSize.Width, starSize.Height);
			_star2.Frame = starFrame;
			x += starSize.Width + Spacing;

			starFrame = new RectangleF(x, y, starSize.Width, starSize.Height);
			_star3.Frame = starFrame;
			x += starSize.Width + Spacing;

			starFrame = new RectangleF(x, y, starSize.Width, starSize.Height);
			_star4.Frame = starFrame;
			x += starSize.Width + Spacing;

			starFrame = new RectangleF(x, y, starSize.Width, starSize.Height);
			_star5.Frame = starFrame;
			x += starSize.Width + Spacing;

			// The label takes whatever width remains and is vertically centred at the height its
			// text needs within that width.
			float width = Frame.Width - x;
			SizeF labelSize = this.StringSize(_label.Text, _label.Font, width, _label.LineBreakMode);
			y = (Frame.Height - labelSize.Height) / 2.0F;
			RectangleF labelFrame = new RectangleF(x, y, width, labelSize.Height);
			_label.Frame = labelFrame;
		}

		private void Update()
		{
			// Star n is filled when the rating exceeds n minus one. A rating of 3.2 fills four
			// stars, while 3.0 fills three.
			_star1.Image = _rating > 0 ? FilledStar : EmptyStar;
			_star2.Image = _rating > 1 ? FilledStar : EmptyStar;
			_star3.Image = _rating > 2 ? FilledStar : EmptyStar;
			_star4.Image = _rating > 3 ? FilledStar : EmptyStar;
			_star5.Image = _rating > 4 ? FilledStar : EmptyStar;

			// For example, 12 ratings gives "(12)"; laying out again resizes the label for the new
			// text.
			_label.Text = "(" + _numberOfRatings + ")";
			LayoutSubviews();
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
