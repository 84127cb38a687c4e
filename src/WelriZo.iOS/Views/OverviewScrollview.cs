/*
 * A full-screen, paged introduction. Each text in _pages becomes a centered label on its own
 * screen-wide page. The last page also holds a Get Started button that removes the view from its
 * parent. Show returns to the first page and adds the view to the given parent.
 */
using System.Drawing;

using MonoTouch.UIKit;

namespace WelriZo.iOS
{
	public class OverviewScrollview : UIScrollView
	{
		static readonly string[] _pages = {
			"Browse Products\nChoose a category on the Home screen to see its foods, sorted by quality or rating.",
			"Search\nSearch all foods, brands and members from the search bar on the Home screen.",
			"Rate and Review\nRate the products you know and read what other members say about them.",
			"Suggest Products\nTap + to suggest a product or a brand for the guide."
		};

		public OverviewScrollview () : base (UIScreen.MainScreen.Bounds)
		{
			var width = Frame.Width;
			var height = Frame.Height;

			PagingEnabled = true;
			BackgroundColor = Theme.BackgroundGray;
			// Content is one screen width per page: four pages on a 320-point screen give 1280
			// points.
			ContentSize = new SizeF (width * _pages.Length, height);

			for (int i = 0; i < _pages.Length; i++) {
				// Each label starts at its page's origin, inset 20 points on both sides, and
				// leaves the bottom 80 points free.
				AddSubview (new UILabel (new RectangleF (i * width + 20, 0, width - 40, height - 80)) {
					Text = _pages [i],
					Lines = 0,
					TextAlignment = UITextAlignment.Center,
					Font = Theme.RegularMediumFont,
					TextColor = Theme.DarkGray
				});
			}

			// An x of (pages − 1) × width + 20 puts the button on the last page: 3 × 320 + 20 =
			// 980.
			var start = new UIButton (new RectangleF ((_pages.Length - 1) * width + 20, height - 80, width - 40, 44));
			start.SetTitle ("Get Started", UIControlState.Normal);
			start.SetBackgroundImage (Theme.RedButton, UIControlState.Normal);
			start.TouchUpInside += (sender, e) => RemoveFromSuperview ();
			AddSubview (start);
		}

		public void Show (UIView view)
		{
			// Resetting the offset makes a reused instance start on the first page again.
			ContentOffset = PointF.Empty;
			view.AddSubview (this);
		}
	}
}
