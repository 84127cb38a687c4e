/*
 * Shows a settings screen with a privacy switch and a logout button, both styled from Theme. Each
 * time the view appears, the logged-in user is copied from the login view model into the user view
 * model and the switch is set from it. Toggling the switch sends the new privacy flag through the
 * user view model. Logout ends the session and resets navigation to the home screen.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.Dialog;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	[Register ("SettingsController")]
	public class SettingsController : BaseController
	{
		readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel> ();
		readonly UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel> ();

		public SettingsController (IntPtr handle) : base (handle, null, false)
		{
			Title = "Settings";
		}

		[Outlet]
		UIImageView _background { get; set; }

		[Outlet]
		UIButton _logoutButton { get; set; }

		[Outlet]
		UILabel _settingsLabel { get; set; }

		[Outlet]
		UISwitch _switch { get; set; }

		[Outlet]
		UIView _view { get; set; }

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			if (Helpers.IsiOS7) {
				// in iOS7 the view frame goes under the nav bar
				var frame = _view.Frame;
				frame.Y += 44f;
				_view.Frame = frame;
			}

			_background.Image = Theme.RowTextInput;

			_settingsLabel.Font = Theme.BoldSmallFont;
			_settingsLabel.TextColor = Theme.MediumGray;

			_logoutButton.SetBackgroundImage (Theme.RedButton, UIControlState.Normal);
			_logoutButton.SetTitleColor (UIColor.White, UIControlState.Normal);

			// The switch is On for a public profile, so the privacy flag sent is its inverse. It
			// is disabled while the update runs so that no second toggle can start. On failure it
			// is flipped back to match the stored value.
			_switch.ValueChanged += async (sender, e) => {
				_switch.Enabled = false;

				try {
					await _userViewModel.UpdatePrivacy (!_switch.On);
				} catch (Exception ex) {
					Logger.Log ("Error Updating Privacy", ex);
					_switch.On = !_switch.On;
					new UIAlertView (string.Empty, "Oops, something went wrong!", null, "Ok").Show ();
				}

				_switch.Enabled = true;
			};

			_logoutButton.TouchUpInside += (sender, e) => {
				_loginViewModel.Logout ();

				// after logging out, go back to the home controller
				var nav = ServiceContainer.Resolve<MainNavController> ();
				var home = Storyboard.InstantiateViewController<HomeController> ();

				// Replacing the whole stack with only the home controller leaves no earlier screen
				// to go back to.
				nav.SetViewControllers (new UIViewController[] { home }, true);
			};
		}

		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);

			_userViewModel.User = _loginViewModel.User;
			_switch.On = !_userViewModel.User.Private;
		}

		/// <summary>
		/// Disposes each designer outlet that is still set and clears it, so a repeated call does
		/// nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (_view != null) {
				_view.Dispose ();
				_view = null;
			}

			if (_background != null) {
				_background.Dispose ();
				_background = null;
			}

			if (_logoutButton != null) {
				_logoutButton.Dispose ();
				_logoutButton = null;
			}

			if (_settingsLabel != null) {
				_settingsLabel.Dispose ();
				_settingsLabel = null;
			}

			if (_switch != null) {
				_switch.Dispose ();
				_switch = null;
			}
		}
	}
}
