/*
 * Drives the login screen: it styles the storyboard outlets, copies the email and password fields
 * into a LoginViewModel as the user types, and starts either a Facebook login or an email login
 * when the matching button is tapped. Both login paths await the view model's login call and then
 * ProductViewModel.LoadCategories. Only after both succeed do they perform the "SubscribeScreen"
 * segue; any exception is logged and shown in an alert instead. The forgot-password button pushes
 * a ForgotPasswordController onto the navigation stack. Keyboard and busy-state overrides shift
 * the whole view and swap the Facebook button for the spinner.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.Dialog;
using Newtonsoft.Json;
using WelriZo.Core;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS 
{
    [Register("FacebookLoginController")]
	public class FacebookLoginController : BaseController
	{
        /// <summary>
        /// Both view models are resolved from ServiceContainer when the controller is constructed,
        /// so every handler set up in ViewDidLoad works on the same two instances.
        /// </summary>
        private readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel> ();
        private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel> ();

        public FacebookLoginController(IntPtr handle) : base(handle, typeof(LoginViewModel), true) {}

        #pragma warning disable 169, 649

        [Outlet]
        private UIButton _createAccountButton { get; set; }
        [Outlet]
        private UITextField _emailEditText { get; set; }
        [Outlet]
        private UIButton _facebook { get; set; }
        [Outlet]
        private UIButton _forgotPasswordButton { get; set; }
        [Outlet]
        private UITextField _passwordEditText { get; set; }
        [Outlet]
        private UIView _screenView { get; set; }
        [Outlet]
        private UIButton _signInButton { get; set; }
        [Outlet]
        private UIActivityIndicatorView _spinner { get; set; }

        #pragma warning restore 169, 649

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            var behavior = _loginViewModel.StartupBehavior;

            // On iOS 7 the content view is moved down 44 points. Frame is a struct, so it is
            // copied, changed and assigned back; changing a copy alone would leave the view where
            // it was.
            if (Helpers.IsiOS7)
            {
                var frame = _screenView.Frame;
                frame.Y += 44;
                _screenView.Frame = frame;
            }

            _facebook.SetBackgroundImage(Theme.FacebookButton, UIControlState.Normal);
            _facebook.SetTitleColor(UIColor.White, UIControlState.Normal);
            _facebook.Font = Theme.BoldMediumFont;

            var bottomStr1 = "Don't have Facebook?";
            var bottomStr2 = "\nCreate or sign in with an alternate account";

            var bottomText = new NSMutableAttributedString(bottomStr1 + bottomStr2);
            bottomText.SetAttributes(new UIStringAttributes { Font = Theme.BoldSmallFont, ForegroundColor = Theme.LightGray }.Dictionary, new NSRange(0, bottomStr1.Length));
            bottomText.SetAttributes(new UIStringAttributes { Font = Theme.RegularSmallFont, ForegroundColor = Theme.LightGray }.Dictionary, new NSRange(bottomStr1.Length, bottomStr2.Length));

            // If LoginWithFacebook throws, LoadCategories and the segue are skipped. The alert
            // shows a fixed message rather than the exception text.
            _facebook.TouchUpInside += async (sender, e) =>
            {
                try
                {
                    await _loginViewModel.LoginWithFacebook();
                    await _productViewModel.LoadCategories();

                    PerformSegue ("SubscribeScreen", this);
                }
                catch (Exception ex)
                {
                    Logger.Log ("Error with LoginWithFacebook", ex);
                    new UIAlertView ("Oops!", "Something went wrong, try again later.", null, "Ok").Show ();
                }
            };

            _emailEditText.Font = _passwordEditText.Font = Theme.RegularMediumFont;     

            _emailEditText.Background = Theme.RowTop;
            _passwordEditText.Background = Theme.RowBottom;
            _emailEditText.TextColor = _passwordEditText.TextColor = Theme.MediumGray;
            _emailEditText.LeftViewMode = _passwordEditText.LeftViewMode = UITextFieldViewMode.Always;
            // A clear left view 20 points wide, always shown, insets each field's text from its
            // left edge.
            _emailEditText.LeftView = new UIView(new RectangleF(0, 0, 20, 44)) { BackgroundColor = UIColor.Clear };
            _passwordEditText.LeftView = new UIView(new RectangleF(0, 0, 20, 44)) { BackgroundColor = UIColor.Clear };

            // Every text change is copied into the view model, so Login uses whatever is in the
            // fields at the moment of the tap.
            _emailEditText.ObserveTextChanged(_ => _loginViewModel.Email = _emailEditText.Text);
            _passwordEditText.ObserveTextChanged(_ => _loginViewModel.Password = _passwordEditText.Text);
            // Return on the email field moves focus to the password field, and return on the
            // password field dismisses the keyboard. Returning false stops the text field from
            // doing anything further on return.
            _emailEditText.ShouldReturn = _ => { _passwordEditText.BecomeFirstResponder(); return false; };
            _passwordEditText.ShouldReturn = _ => { _passwordEditText.ResignFirstResponder(); return false; };

            _signInButton.Font = Theme.BoldMediumFont;
            _signInButton.SetBackgroundImage(Theme.RedButton, UIControlState.Normal);
            _signInButton.SetTitleColor(UIColor.White, UIControlState.Normal);

            _createAccountButton.Font = Theme.BoldMediumFont;
            _createAccountButton.SetBackgroundImage(Theme.RedButton, UIControlState.Normal);
            _createAccountButton.SetTitleColor(UIColor.White, UIControlState.Normal);

            _forgotPasswordButton.SetAttributedTitle(new NSAttributedString("Forgot Password?", Theme.RegularMediumFont, null, null, null, null, NSLigatureType.All, 0, NSUnderlineStyle.Single), UIControlState.Normal);

            _forgotPasswordButton.TouchUpInside += (sender, e) =>
            {
                var forgotPasswordController = Storyboard.InstantiateViewController<ForgotPasswordController> ();
                NavigationController.PushViewController(forgotPasswordController, true);
            };

            // Same sequence as the Facebook handler, but the alert shows the exception's own
            // message, so the user sees the text of any error that Login raises.
            _signInButton.TouchUpInside += async(sender, e) =>
            {
                try
                {
                    await _loginViewModel.Login();
                    await _productViewModel.LoadCategories ();

                    PerformSegue ("SubscribeScreen", this);
                }
                catch (Exception ex)
                {
                    Logger.Log ("Error with LoginWithFacebook", ex);
                    new UIAlertView ("Oops!", ex.Message, null, "Ok").Show ();
                }
            };
        }

        /// <summary>
        /// Slides the whole view up 100 points when the keyboard shows and down 100 points when it
        /// hides. The shift is relative, so the view returns to its start only if shown and hidden
        /// calls alternate; two shown calls in a row leave it 200 points up.
        /// </summary>
        protected override void OnKeyboardChanged(bool visible, float height) 
        {
            float offset = visible ? -100 : 100;

            var frame = View.Frame;
            frame.Y += offset;
            View.Frame = frame;
        }

        /// <summary>
        /// While the login view model is busy, the spinner replaces the Facebook button; when it is
        /// idle, the two swap back.
        /// </summary>
        protected override void OnIsBusyChanged (object sender, EventArgs e)
        {
            _spinner.Hidden = !_loginViewModel.IsBusy;
            _facebook.Hidden = _loginViewModel.IsBusy;
        }

        /// <summary>
        /// Disposes each outlet and clears its reference. The null checks make a second call do
        /// nothing.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (_screenView != null) {
                _screenView.Dispose ();
                _screenView = null;
            }
            if (_createAccountButton != null) {
                _createAccountButton.Dispose ();
                _createAccountButton = null;
            }
            if (_emailEditText != null) {
                _emailEditText.Dispose ();
                _emailEditText = null;
            }
            if (_facebook != null) {
                _facebook.Dispose ();
                _facebook = null;
            }
            if (_forgotPasswordButton != null) {
                _forgotPasswordButton.Dispose ();
                _forgotPasswordButton = null;
            }
            if (_passwordEditText != null) {
                _passwordEditText.Dispose ();
                _passwordEditText = null;
            }
            if (_signInButton != null) {
                _signInButton.Dispose ();
                _signInButton = null;
            }
            if (_spinner != null) {
                _spinner.Dispose ();
                _spinner = null;
            }
        }
    }
}
