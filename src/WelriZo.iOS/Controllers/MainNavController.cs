/*
 * Wraps the app's main navigation stack: it registers itself in the service container, gives each
 * pushed screen either a back button or the shared menu button, and runs a touch-dismissed
 * tutorial. AddTutorial places up to two pop-up views over the stack. Each later touch fades out
 * the visible ones and records in the settings which tutorials have been seen.
 */
using WelriZo.Core;
using MonoTouch.UIKit;
using System;
using System.CodeDom.Compiler;
using MonoTouch.Foundation;

namespace WelriZo.iOS
{
	[Register ("MainNavController")]
	public class MainNavController : UINavigationController
	{
		/// <summary>
		/// The two tutorial pop-ups are kept between touches and cleared to null once faded out.
		/// </summary>
		UIView _popUp1;
		UIView _popUp2;

		readonly WelriZo.Core.Data.ISettings _settings = Core.ServiceContainer.Resolve<WelriZo.Core.Data.ISettings> ();

		/// <summary>
		/// Chooses the left bar button for each screen just before it is shown.
		/// </summary>
		class NavigationDelegate : UINavigationControllerDelegate
		{
			UIBarButtonItem _menuButton;

			public NavigationDelegate()
			{
				// The flyout controller is resolved when the button is tapped rather than here, so
				// the delegate does not depend on when the flyout registered itself.
				_menuButton = new UIBarButtonItem (Theme.MenuButton, UIBarButtonItemStyle.Plain,
					(sender, e) => {
						var flyoutController = Core.ServiceContainer.Resolve<FlyoutController>();
						flyoutController.ShowMenu();
					});
				_menuButton.SetBackgroundImage (Theme.ClearImage, UIControlState.Normal, UIBarMetrics.Default);
			}

			public override void WillShowViewController (UINavigationController navigationController, UIViewController viewController, bool animated)
			{
				// A user profile gets a back button only when it was pushed on top of another
				// screen; as the root of the stack it gets the menu button.
				if (viewController is CategoryController ||
				  	viewController is ProductController ||
				    viewController is BrandController ||
				    viewController is SuggestProductController ||
				    viewController is SelectBrandController ||
				    viewController is AddBrandController ||
				    viewController is ReviewProductController ||
				    viewController is ProductGuideController ||
				    viewController is CreateUserController ||
				    viewController is ForgotPasswordController ||
				    (viewController is UserProfileController && navigationController.ViewControllers.Length > 1)){
					var backButton = new UIBarButtonItem (Theme.BackImage, UIBarButtonItemStyle.Plain,
				                 (sender, e) => { navigationController.PopViewControllerAnimated (true); });

					backButton.SetBackgroundImage (Theme.ClearImage, UIControlState.Normal, UIBarMetrics.Default);
					viewController.NavigationItem.LeftBarButtonItem = backButton;
					backButton.TintColor = UIColor.White;

				} else {
					// One menu button instance is shared by every root screen.
					viewController.NavigationItem.LeftBarButtonItem = _menuButton;
					_menuButton.TintColor = UIColor.White;
				}
			}
		}

		public MainNavController (IntPtr handle) : base (handle)
		{
			Core.ServiceContainer.Register<MainNavController> (this);
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			Delegate = new NavigationDelegate ();
		}

		/// <summary>
		/// The pop-ups are moved into this view. The second one starts hidden and is revealed by a
		/// later touch.
		/// </summary>
		public void AddTutorial (UIView popUp1,UIView popUp2)
		{
			_popUp1 = popUp1;
			_popUp1.RemoveFromSuperview ();
			View.AddSubview (_popUp1);

			if (popUp2 != null) {
				_popUp2 = popUp2;
				_popUp2.RemoveFromSuperview ();
				View.AddSubview (_popUp2);
				_popUp2.Hidden = true;
			}
		}

		/// <summary>
		/// The second pop-up is handled before the first, so a touch that hides the first and
		/// reveals the second does not also hide the second in the same call.
		/// </summary>
		public override void TouchesEnded (NSSet touches, UIEvent evt)
		{
			base.TouchesEnded (touches, evt);

			if (_popUp2 != null && !_popUp2.Hidden) {
				UIView.Animate (0.3, () => {
					_popUp2.Alpha = 0;
				}, () =>{
					_popUp2.Hidden = true;
					_popUp2.RemoveFromSuperview();
					_popUp2 = null;
					_settings.Tutorial2 = true;
					_settings.Save();				
				});
			}
			if (_popUp1 != null && !_popUp1.Hidden) {
				UIView.Animate (0.3, () => {
					_popUp1.Alpha = 0;
				}, () =>{
					_popUp1.Hidden = true;
					_popUp1.RemoveFromSuperview();
					_popUp1 = null;
				});

				// The settings flag that gets recorded depends on the top screen: the product
				// screen sets Tutorial4 and the home screen sets Tutorial1, which also fades in
				// the second pop-up.
				if (TopViewController is ProductController) {
					_settings.Tutorial4 = true;
					_settings.Save ();				
				}
				if (TopViewController is HomeController) {
					_settings.Tutorial1 = true;
					_settings.Save ();

					_popUp2.Alpha = 0;
					_popUp2.Hidden = false;
					UIView.Animate (0.3, () => {
						_popUp2.Alpha = 1;
					});
				}
			}
		}

		public override UIInterfaceOrientationMask GetSupportedInterfaceOrientations()
		{
			return UIInterfaceOrientationMask.Portrait;
		}

		public override bool ShouldAutorotate()
		{
			return true;
		}

		public override bool PrefersStatusBarHidden()
		{
			return true;
		}

		public override UIViewController ChildViewControllerForStatusBarHidden()
		{
			return null;
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
