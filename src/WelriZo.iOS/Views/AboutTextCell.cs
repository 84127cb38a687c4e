/*
 * When loaded from its nib, styles a table cell's text label and gray button, and makes the button
 * open a fixed web page through the shared application.
 */
using System;

using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch;

namespace WelriZo.iOS
{
	public partial class AboutTextCell : UITableViewCell
	{
		public AboutTextCell(IntPtr handle) : base(handle)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			_aboutText.Font = Theme.RegularMediumFont;
			_aboutText.TextColor = Theme.LightGray;
			_memberButton.SetBackgroundImage (Theme.GrayButton, UIControlState.Normal);

			_memberButton.TouchUpInside += ((sender, e) => {
				var url = "http://www.harvest-society.example/about/whyjoin";
				UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(url));
			});
		}
	}
}
