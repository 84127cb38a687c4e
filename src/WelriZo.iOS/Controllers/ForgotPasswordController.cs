/*
 * Screen that takes an account email and asks LoginViewModel to send a password reset. ViewDidLoad
 * styles the outlet-bound label, text field and button from Theme, then focuses the field. It also
 * wires the button so the text is first checked for blankness and then for address form before
 * being passed to ResetPassword. On success the navigation stack pops back to the previous screen;
 * any failure is logged and shown as an alert.
 */
using System;
using System.Drawing;
using System.Net.Mail;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	[Register ("ForgotPasswordController")]
	public class ForgotPasswordController : BaseController
	{
		/// <summary>
		/// Resolved from ServiceContainer when the controller is constructed, before its view
		/// loads.
		/// </summary>
		readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel>();

		/// <summary>
		/// The runtime calls this native-handle constructor when it instantiates the registered
		/// controller.
		/// </summary>
		public ForgotPasswordController (IntPtr handle) : base (handle, null, false)
		{
			Title = "Forgot Password";
		}

		[Outlet]
		UITextField _emailEditText { get; set; }

		[Outlet]
		UILabel _instructionsLabel { get; set; }

		[Outlet]
		UIButton _sendButton { get; set; }

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();


			_instructionsLabel.Font = Theme.RegularMediumFont;


			_emailEditText.Font = Theme.RegularMediumFont;
			_emailEditText.Background = Theme.RowBottom;
			_emailEditText.TextColor = Theme.MediumGray;
			_emailEditText.LeftViewMode = UITextFieldViewMode.Always;
			// A clear view 20 points wide, always shown on the left, indents the typed text from
			// the field's edge.
			_emailEditText.LeftView = new UIView (new RectangleF (0f, 0f, 20f, 44f)) { BackgroundColor = UIColor.Clear };
			// Focuses the field on load so the keyboard appears at once.
			_emailEditText.BecomeFirstResponder ();

			_sendButton.Font = Theme.BoldMediumFont;
			_sendButton.SetBackgroundImage (Theme.RedButton, UIControlState.Normal);
			_sendButton.SetTitleColor (UIColor.White, UIControlState.Normal);

			_sendButton.TouchUpInside += async (sender, e) => 
			{
				if (string.IsNullOrEmpty (_emailEditText.Text))
				{
					new UIAlertView ("Oops!", "The email field has been left blank! Please enter your accounts email address and try again.", null, "Okay", new string[] {}).Show ();
					return;
				}

				// MailAddress throws on a malformed address, so any exception here counts as
				// invalid input and ends the handler. The constructed object is discarded.
				try { new MailAddress (_emailEditText.Text); }
				catch
				{
					new UIAlertView ("Oops!", "The email address you entered is invalid! Please enter a valid email address and try again.", null, "Okay", new string[] {}).Show ();
					return;
				}

				try
				{
					await _loginViewModel.ResetPassword (_emailEditText.Text);
					// Reached only if the reset call completes without throwing.
					NavigationController.PopViewControllerAnimated (true);
				} 
				catch (Exception ex) 
				{
					// On failure the user stays on this screen and can retry.
					Logger.Log ("Error with ResetPassword", ex);
					new UIAlertView ("Oops!", "Something went wrong, try again later.", null, "Ok", new string[] {}).Show ();
				}
			};
		}

		/// <summary>
		/// Disposes each non-null outlet and clears its property.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (_instructionsLabel != null) {
				_instructionsLabel.Dispose ();
				_instructionsLabel = null;
			}

			if (_emailEditText != null) {
				_emailEditText.Dispose ();
				_emailEditText = null;
			}

			if (_sendButton != null) {
				_sendButton.Dispose ();
				_sendButton = null;
			}
		}
	}
}
