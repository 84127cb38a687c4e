/*
 * Shares brands and products by email or through the platform's Facebook compose sheet, and dials
 * phone numbers. Brand and product text comes from two format strings that both end with the app
 * link. Each share method builds its own composer, adds an image only when one is given, and
 * presents it modally from the caller's controller.
 */
using System;
using System.Text.RegularExpressions;
using MonoTouch.Foundation;
using MonoTouch.Social;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
	/// <summary>
	/// Extension methods to Data entities
	/// </summary>
	public static class DataExtensions
	{
		/// <summary>
		/// Regex that matches anything but digits
		/// </summary>
		private static Regex _nonNumberRegex = new Regex(@"[^\d]"); 
		/// <summary>
		/// Appended to the end of both share formats below.
		/// </summary>
		public const string AppUrl = "http://app.example/find-welrizo";

        /// <summary>
        /// Placeholder {0} takes the product name and {1} its brand name.
        /// </summary>
        private const string FormatProduct = "Check out {0} from {1} that I found using iPhone app \"Find WelriZo\", the JALDEZA Guide to the Highest Quality Foods Available: " + AppUrl;
        private const string FormatBrand = "Check out the great brand {0} that I found using iPhone app \"Find WelriZo\", the JALDEZA Guide to the Highest Quality Foods Available: " + AppUrl;

		/// <summary>
		/// Dials the phone number
		/// </summary>
		public static void DialPhoneNumber(this string phone)
		{
			try
			{
				// Every non-digit character is stripped first, so "(555) 123-4567" becomes
				// "tel:5551234567"; a leading plus sign is stripped too.
				UIApplication.SharedApplication.OpenUrl(NSUrl.FromString("tel:" + _nonNumberRegex.Replace(phone, string.Empty)));
			}
			catch (Exception ex)
			{
				// Any failure, including a null phone that makes Regex.Replace throw, is logged
				// and shown as a generic alert.
				Logger.Log("Error opening phone", ex);
				new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok").Show();
			}
		}

		/// <summary>
		/// Shares the brand by email.
		/// </summary>
		/// <param name="brand">Brand.</param>
		/// <param name="controller">Controller.</param>
		/// <param name="image">Image.</param>
		public static void ShareByEmail(this Brand brand, UIViewController controller, UIImage image)
		{
			var email = new ComposeEmailController();
			email.SetSubject("A great brand you need to try!");

			// A brand website, when present, is added after a single space.
			if (!string.IsNullOrEmpty(brand.Website))
				email.SetMessageBody(string.Format(FormatBrand, brand.Name) + " " + brand.Website, false);
			else
				email.SetMessageBody(string.Format(FormatBrand, brand.Name), false);

			// A given image is attached as JPEG at quality 0.8; with a null image the mail is sent
			// with no attachment.
			if (image != null)
				email.AddAttachmentData(image.AsJPEG(0.8f), "image/jpeg", "brand.jpg");

			// The ComposeEmailController dismisses itself when its Finished event fires, so the
			// caller needs no handler.
			controller.PresentViewController(email, true, null);
		}
			
		/// <summary>
		/// Shares the product by email.
		/// </summary>
		/// <param name="product">Product.</param>
		/// <param name="controller">Controller.</param>
		/// <param name="image">Image.</param>
		public static void ShareByEmail(this Product product, UIViewController controller, UIImage image)
		{
			var email = new ComposeEmailController();
			email.SetSubject("A great food you need to try!");
			// Product mail never adds a website, unlike brand mail.
			email.SetMessageBody(string.Format(FormatProduct, product.Name, product.BrandName), false);

			if (image != null)
				email.AddAttachmentData(image.AsJPEG(0.8f), "image/jpeg", "product.jpg");

			controller.PresentViewController(email, true, null);
		}

		/// <summary>
		/// Shares the brand to facebook.
		/// </summary>
		/// <param name="brand">Brand.</param>
		/// <param name="controller">Controller.</param>
		/// <param name="image">Image.</param>
		public static void ShareToFacebook(this Brand brand, UIViewController controller, UIImage image)
		{
			// The Facebook sheet is created fresh for each share and filled with the same text as
			// the email.
			var post = SLComposeViewController.FromService(SLServiceKind.Facebook);

			if (!string.IsNullOrEmpty(brand.Website))
				post.SetInitialText(string.Format(FormatBrand, brand.Name) + " " + brand.Website);
			else
				post.SetInitialText(string.Format(FormatBrand, brand.Name));

			if (image != null)
				post.AddImage(image);
			
			controller.PresentViewController(post, true, null);
		}

		/// <summary>
		/// Shares the product to facebook.
		/// </summary>
		/// <param name="product">Product.</param>
		/// <param name="controller">Controller.</param>
		/// <param name="image">Image.</param>
		public static void ShareToFacebook(this Product product, UIViewController controller, UIImage image)
		{
			// Same flow as the brand version, using the product format and no website.
			var post = SLComposeViewController.FromService(SLServiceKind.Facebook);
			post.SetInitialText(string.Format(FormatProduct, product.Name, product.BrandName));

			if (image != null)
				post.AddImage(image);
			
			controller.PresentViewController(post, true, null);
		}
	}
}
