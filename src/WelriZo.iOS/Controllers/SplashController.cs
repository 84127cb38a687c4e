/*
 * Splash screen that picks the first real screen. ViewDidLoad resolves the login and product view
 * models from the service container, and ViewWillAppear uses them. When a stored session must be
 * validated, the session and the categories load before the flyout shows. Otherwise the categories
 * load after a pause, and the flyout shows either way. The spinner follows the login view model's
 * busy state.
 */
using System;
using System.Drawing;

using MonoTouch.Foundation;
using MonoTouch.UIKit;

using WelriZo.Core;
using WelriZo.Core.ViewModels;
using System.Threading.Tasks;

namespace WelriZo.iOS
{
	[Register ("SplashController")]
	public class SplashController : BaseController
	{
		LoginViewModel _loginViewModel;
		ProductViewModel _productViewModel;

		[Outlet]
		UIImageView _image { get; set; }

		[Outlet]
		UIActivityIndicatorView _spinner { get; set; }

		public SplashController (IntPtr handle) : base (handle)
		{
		}

		public override UIInterfaceOrientationMask GetSupportedInterfaceOrientations ()
		{
			return UIInterfaceOrientationMask.All;
		}

		public override bool ShouldAutorotate ()
		{
			return true;
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			_loginViewModel = ServiceContainer.Resolve<LoginViewModel>();
			_productViewModel = ServiceContainer.Resolve<ProductViewModel>();

			// Swaps in the tall launch image so the splash matches a screen 568 points high.
			if (Helpers.IsIPhone5)
                _image.Image = UIImage.FromFile("Default-568h.png");
		}

        public override async void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);

            // Check if we have a user within our settings
            // If so, validate their session! If not, pull the login.
            if (_loginViewModel.StartupBehavior == StartupBehavior.ValidateSession)
            {
                // If either the session check or the category load fails, the user goes to the
                // login screen instead of the flyout.
                try
                {
                    await _loginViewModel.ValidateSession();
                    await _productViewModel.LoadCategories();

                    Storyboard.NavigateToScreen<FlyoutController>();
                }
                catch(Exception ex)
                {
                    Logger.Log("Error with ValidateSession", ex);
                    Storyboard.NavigateToScreen<LoginNavController>();
                }
            }
            else
            {
                try
                {
                    // We want a small pause to display the splash screen
                    await Task.Delay(2000);
                    await _productViewModel.LoadCategories();
                }
                catch(Exception ex)
                {
                    Logger.Log("Error with LoadCategories", ex);
                }

                // Runs even when loading failed, so a category error is only logged and never
                // blocks the flyout.
                Storyboard.NavigateToScreen<FlyoutController>();
            }
        }

        protected override void OnIsBusyChanged (object sender, EventArgs e)
        {
            // Only the login view model's busy state drives the spinner, so product loading does
            // not show it.
            _spinner.Hidden = !_loginViewModel.IsBusy;
        }

        void ReleaseDesignerOutlets ()
        {
            if (_image != null) {
                _image.Dispose ();
                _image = null;
            }
            if (_spinner != null) {
                _spinner.Dispose ();
                _spinner = null;
            }
        }
    }
}
