/*
 * A table cell holding the create-account button. When the input is valid, a tap creates the user,
 * loads product categories and then segues to the subscribe screen. The segue runs on the
 * controller passed to Update, so Update must be called first. The button is enabled only when the
 * user view model is valid and not busy.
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
	[Register ("CreateAccountCell")]
	public class CreateAccountCell : UITableViewCell
	{
		UIViewController _controller;
		readonly UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel>();
		readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();
		public CreateAccountCell (IntPtr handle) : base (handle)
		{
		}

		[Outlet]
		UIButton _button { get; set; }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			BackgroundView = new UIView { BackgroundColor = UIColor.Clear };

			_button.Font = Theme.BoldMediumFont;
			_button.SetBackgroundImage (Theme.RedButton, UIControlState.Normal);
			_button.SetTitleColor (UIColor.White, UIControlState.Normal);
			// Invalid input shows the view model's error and stops. If creating the user or
			// loading categories throws, the exception message is shown and no segue runs.
			_button.TouchUpInside += async (sender, e) => {
				if (!_userViewModel.IsValid) {
					new UIAlertView ("Missing Info", _userViewModel.Error, null, "Ok").Show ();
					return;
				}

				try {
					await _userViewModel.CreateUser ();
					await _productViewModel.LoadCategories ();
					_controller.PerformSegue ("SubscribeScreen", this);
				} catch (Exception ex) {
					Logger.Log ("Error with CreateUser", ex);
					new UIAlertView ("Oops!", ex.Message, null, "Ok").Show ();
				}
			};

			_userViewModel.IsBusyChanged += OnIsBusyChanged;
		}

		public void Update (UIViewController controller)
		{
			_controller = controller;
		}

		void OnIsBusyChanged (object sender, EventArgs e)
		{
			_button.Enabled = _userViewModel.IsValid && !_userViewModel.IsBusy;
		}

		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			// Unhooking here stops the view model, resolved from the service container, from
			// keeping a reference to this cell through the handler.
			_userViewModel.IsBusyChanged -= OnIsBusyChanged;
		}

		void ReleaseDesignerOutlets ()
		{
			if (_button != null) {
				_button.Dispose ();
				_button = null;
			}
		}
	}
}
