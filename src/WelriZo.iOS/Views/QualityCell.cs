/*
 * Shows one QualityText as a rating button and a wrapped text label. GuideController's table
 * source dequeues this cell and calls Update for each rating row. Fonts and colors are set once in
 * AwakeFromNib, and the bottom-row background only on iOS 7 or later.
 */
using System;

using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using MonoTouch;
using WelriZo.Core.ViewModels;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
	public partial class QualityCell : UITableViewCell
	{
		public QualityCell (IntPtr handle) : base (handle)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			_qualityTextLabel.Font = Theme.RegularMediumFont;
			_qualityTextLabel.TextColor = Theme.LightGray;

			if (Helpers.IsiOS7) {
				_cellBackground.Image = Theme.RowBottom;
			}
		}

		public void Update(QualityText quality) {
			if (quality.Quality == WelriZo.Core.Data.Quality.Best) {
				_qualityButton.SetBackgroundImage (Theme.QualityBest, UIControlState.Normal);
				_qualityButton.SetTitle ("Best", UIControlState.Normal);
			} else if (quality.Quality == WelriZo.Core.Data.Quality.Good) {
				_qualityButton.SetBackgroundImage (Theme.QualityGood, UIControlState.Normal);
				_qualityButton.SetTitle ("Good", UIControlState.Normal);
			} else {
				// Any Quality value other than Best or Good is shown as Avoid.
				_qualityButton.SetBackgroundImage (Theme.QualityAvoid, UIControlState.Normal);
				_qualityButton.SetTitle ("Avoid", UIControlState.Normal);
			}

			_qualityTextLabel.Text = quality.Value;
		}
	}
}
