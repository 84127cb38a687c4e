using MonoTouch.Foundation;
using MonoTouch.MessageUI;
using MonoTouch.UIKit;

namespace WelriZo.iOS
{
	/// <summary>
	/// Email controller that customized appearance for iOS7 and automatically handles user actions
	/// to go back.
	/// </summary>
	public class ComposeEmailController : MFMailComposeViewController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ComposeEmailController"/> class.
		/// </summary>
		public ComposeEmailController()
		{
			// Dismisses on every result (sent, saved, cancelled or failed), so callers need no
			// Finished handler of their own.
			Finished += (sender, e) => DismissViewController(true, null);
		}
		/// <summary>
		/// Called when view will appear and right before it is displayed
		/// </summary>
		public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);

			// In iOS7, update the appearance of the navigation bar and buttons
			if (Helpers.IsiOS7)
			{
				// Appearance proxies are app-wide, so this reset also affects any navigation bar
				// created while the mail screen is up. It clears the themed background and title
				// style so the mail composer uses the system look.
				var navigationAppearance = UINavigationBar.Appearance;
				navigationAppearance.SetBackgroundImage(null, UIBarMetrics.Default);
				navigationAppearance.SetTitleTextAttributes(new UITextAttributes());

				if (Helpers.IsiOS71)
				{
					var barAppearance = UIBarButtonItem.Appearance;
					// Only on 7.1: bar buttons take the key window's tint while composing, and go
					// back to white on disappear.
					barAppearance.TintColor = UIApplication.SharedApplication.KeyWindow.TintColor;
				}
			}
		}
		/// <summary>
		/// Called when view will disappear and right before it is removed from display
		/// </summary>
		public override void ViewWillDisappear(bool animated)
		{
			base.ViewWillDisappear(animated);

			// Update the appearance for other screens a bit
			if (Helpers.IsiOS7)
			{
				var navigationAppearance = UINavigationBar.Appearance;
				// Restores the app theme removed in ViewWillAppear. Keep these values in step with
				// the theme used by the other screens, or bars will look different after the mail
				// screen closes.
				navigationAppearance.SetBackgroundImage(Theme.NavigationBar, UIBarMetrics.Default);
				navigationAppearance.SetTitleTextAttributes(new UITextAttributes
					{
						TextColor = UIColor.White,
						TextShadowColor = UIColor.Clear,
					});

				if (Helpers.IsiOS71)
				{
					var barAppearance = UIBarButtonItem.Appearance;
					barAppearance.TintColor = UIColor.White;
				}
			}
		}
		#region Auto-rotation

		/// <summary>
		/// Determines whether the status bar prefers to be hidden
		/// </summary>
		/// <returns>
		/// <c>true</c> if the status bar should be hidden; otherwise, <c>false</c>.
		/// </returns>
		public override bool PrefersStatusBarHidden()
		{
			return true;
		}

		/// <summary>
		/// Gets which view controller governs the status bar
		/// </summary>
		/// <returns>
		/// The view controller whose settings are used for the current view hierarchy.
		/// </returns>
		public override UIViewController ChildViewControllerForStatusBarHidden()
		{
			// Returning null leaves the status bar decision to this controller's own
			// PrefersStatusBarHidden.
			return null;
		}
		#endregion
	}
}
