/*
 * Styles a fixed how-to screen: a red next button, gray text, and a scroll view whose content size
 * is set in code.
 */
using System;
using System.Xml.Serialization;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core.Data;
using WelriZo.Core;
using WelriZo.Core.ViewModels;
using System.Drawing;
using MonoTouch;

namespace WelriZo.iOS
{
	public partial class ProductGuideController : UIViewController
	{
        public ProductGuideController(IntPtr handle) : base(handle)
		{
			Title = "How to Add Products";
		}

        public override void ViewDidLoad ()
        {
            base.ViewDidLoad ();

            // Before iOS 7 the next button is moved down 20 points.
            if (!Helpers.IsiOS7) {
                var frame = _nextButton.Frame;
                frame.Y += 20;
                _nextButton.Frame = frame;
            }

            // A content size of 320 by 640 points sets how far the scroll view can scroll.
            _scrollView.ContentSize = new SizeF (320, 640);

            _nextButton.Font = Theme.BoldMediumFont;
            _nextButton.SetBackgroundImage (Theme.RedButton, UIControlState.Normal);
            _nextButton.SetTitleColor (UIColor.White, UIControlState.Normal);

            _textView.Font = Theme.SearchFont;
            _textView.TextColor = Theme.MediumGray;

        }
	}
}
