/*
 * Shows two subscription plans with their store prices, buys one when its button is tapped, and
 * then records it on the signed-in user's account. ViewWillAppear loads prices from the purchase
 * service and titles the buttons, and each button calls Buy with its product id. Buy needs a
 * logged-in user, otherwise it shows the login alert. It awaits the store purchase, then retries
 * AddSubscription through AskToRetry until it succeeds or the user declines, and finally navigates
 * out of the subscribe and login screens. UpdatePurchased marks the plan the user holds and
 * disables both buttons while that plan is active.
 */
using System;
using System.Threading.Tasks;
using MonoTouch.Foundation;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using MonoTouch.UIKit;
using System.Drawing;
using MonoTouch.MessageUI;

namespace WelriZo.iOS
{
    public partial class SubscriptionsController : BaseController
    {
        /// <summary>
        /// Both are resolved once, when the controller is constructed. Every branch below reads
        /// User on the login view model to decide what to do.
        /// </summary>
        private readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel>();
        private readonly PurchaseService _purchaseService = ServiceContainer.Resolve<PurchaseService>();
        /// <summary>
        /// These ids are the store lookup keys. With trailing '2' characters trimmed, they are also
        /// compared with the user's stored subscription type.
        /// </summary>
        const string SixMonthId = "com.alsavio.welrizo.sixmonths2";
        const string AnnualId = "com.alsavio.welrizo.oneyear2";

        /// <summary>
        /// Created in ViewDidLoad and added as subviews of each button; they stay hidden until
        /// UpdatePurchased reveals one.
        /// </summary>
        UIImageView _6monthCheck;
        UIImageView _annualCheck;
        /// <summary>
        /// Built once in ViewDidLoad and shown again each time Buy finds no user.
        /// </summary>
        UIAlertView _subscribeAlertView;

        public SubscriptionsController(IntPtr handle) : base (handle)
        {
            Title = "Subscriptions";
        }

        public override void ViewDidLoad ()
        {
            base.ViewDidLoad ();

            // On iOS 7 the content view is shifted down 44 points.
            if (Helpers.IsiOS7)
            {
                var f = _view.Frame;
                f.Y += 44;
                _view.Frame = f;
            }

            _textLabel.Font = Theme.RegularMediumFont;
            _textLabel.TextColor = Theme.MediumGray;
            _6monthButton.SetBackgroundImage(Theme.BlueButton, UIControlState.Normal);
            _annualButton.SetBackgroundImage(Theme.GrayButton, UIControlState.Normal);

            var s = Theme.CheckedIcon.Size;
            // The icon is inset equally from the top and left by half the spare height. For
            // example, a 44-point button and a 20-point icon give p = 12, which centers the icon
            // vertically at the left edge. The same rect is used for both buttons.
            var p = (_6monthButton.Frame.Height - s.Height) / 2;
            var rect = new RectangleF(p, p, s.Width, s.Height);

            _6monthCheck = new UIImageView(rect) { Image = Theme.CheckedIcon, Hidden = true };
            _6monthButton.AddSubview(_6monthCheck);

            _annualCheck = new UIImageView(rect) { Image = Theme.CheckedIcon, Hidden = true };
            _annualButton.AddSubview(_annualCheck);

            _6monthButton.TouchUpInside += (sender, e) => Buy(SixMonthId);
            _annualButton.TouchUpInside += (sender, e) => Buy(AnnualId);

            _subscribeAlertView = new UIAlertView();
            _subscribeAlertView.Title = "Login Required";
            _subscribeAlertView.Message = "Please login or create an account to purchase a subscription!";
            _subscribeAlertView.AddButton("No Thanks");
            _subscribeAlertView.AddButton("Continue");
            _subscribeAlertView.CancelButtonIndex = 0;
            // Button 0 is "No Thanks". "Continue" goes to the login screen when no user is set.
            _subscribeAlertView.Clicked += (sender, e) =>
            {
                if (e.ButtonIndex == 0)
                    _subscribeAlertView.DismissWithClickedButtonIndex(1, true);
                else if (_loginViewModel.User == null)
                    PerformSegue("LoginScreen", this);
                else if (_loginViewModel.User.HasSubscription)
                    PerformSegue("LoginScreen", this);
            };
        }

        /// <summary>
        /// This method is async void, so exceptions are caught here; the outer catch logs them and
        /// shows an alert. The early return at the login check skips the reset at the end, since
        /// nothing has been hidden yet.
        /// </summary>
        async void Buy(string purchaseId)
        {
            try
            {
                if (_loginViewModel.User == null)
                {
                    _subscribeAlertView.Show();
                    return;
                }

                // Both buttons stay hidden while the purchase runs, so a second purchase cannot be
                // started.
                _indicator.Hidden = false;
                _6monthButton.Hidden = _annualButton.Hidden = true;    

                await _purchaseService.Purchase(purchaseId);

                // Only the server-side record is retried here; the store purchase itself is not
                // repeated.
                while (true)
                {
                    try
                    {
                        // The tapped id is mapped to the enum, and any id other than the six-month
                        // one becomes the one-year plan.
                        await _loginViewModel.AddSubscription(purchaseId == SixMonthId ? InAppPurchase.SixMonths : InAppPurchase.OneYear);
                        break;
                    }
                    catch (Exception ex) //If we fail to validate, we should prompt them to retry. Apple already charged them or got them to agree to something.
                    {
                        Logger.Log("Error with AddSubscription", ex);
                    }

                    var retry = await AskToRetry();

                    if (!retry)
                        break;
                }

                // Walks the navigation stack from the top to find the first controller outside the
                // subscribe and login flow. For example, [Home, Recipe, Subscriptions, CreateUser]
                // pops back to Recipe. If no such controller exists, the stack is replaced with a
                // new HomeController.
                UIViewController parent = null;
                var viewControllers = NavigationController.ViewControllers;
                for (int i = viewControllers.Length - 1; i >= 0; i--)
                {
                    var c = viewControllers [i];
                    if (!(c is SubscriptionsController || c is FacebookLoginController || c is CreateUserController))
                    {
                        parent = c;
                        break;
                    }
                }

                if (parent != null)
                    NavigationController.PopToViewController(parent, true);
                else
                    NavigationController.SetViewControllers(new UIViewController[] { UIKitExtensions.InstantiateViewController<HomeController>(Storyboard) }, true);
            }
            catch (Exception ex)
            {
                Logger.Log("Error with Purchase", ex);
                new UIAlertView("Oops!", "Something went wrong, try again later.", null, "Ok").Show();
            }

            // Runs after a success or a caught failure, restoring the buttons and refreshing the
            // check marks.
            _indicator.Hidden = true;
            _6monthButton.Hidden = _annualButton.Hidden = false;
            UpdatePurchased();
        }

        #region Retry
        /// <summary>
        /// Wraps the alert in a task so Buy can await the answer; the task resolves to true when
        /// Retry (index 1) is chosen.
        /// </summary>
        public Task<bool> AskToRetry()
        {
            var tcs = new TaskCompletionSource<bool>();

            var av = new UIAlertView("Oops!",
                "We authorized your purchase, but could not reach our servers to unlock your purchase. Contact us and we'll fix the problem.",
                null, "Contact Us", "Retry");

            av.Dismissed += (sender, e) =>
            {
                if (e.ButtonIndex == 1)
                    tcs.TrySetResult(e.ButtonIndex == 1);
                else
                {
                    // "Contact Us" opens a mail composer to support if the device can send mail,
                    // and otherwise shows an alert.
                    if (MFMailComposeViewController.CanSendMail)
                    {
                        var mailController = new ComposeEmailController();
                        mailController.SetToRecipients(new string[] { "support@foodapp.example" });  
                        PresentViewController(mailController, true, null);
                    }
                    else
                    {
                        new UIAlertView("Sorry!", "You don't have email setup.", null, "Ok").Show();
                    }
                }
            };
            av.Show();

            return tcs.Task;
        }
        #endregion

        /// <summary>
        /// Shows the spinner and hides the buttons while prices load. Each button is retitled with
        /// its price only if the store returned that id.
        /// </summary>
        public override async void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear (animated);

            _indicator.Hidden = false;
            _6monthButton.Hidden = _annualButton.Hidden = true;

            try
            {
                var d = await _purchaseService.GetPurchases(new string[] { SixMonthId, AnnualId });
                Purchase p;

                if (d.TryGetValue(SixMonthId, out p))
                {
                    _6monthButton.SetTitle("6 Months " + p.Price, UIControlState.Normal);
                    _6monthButton.Hidden = false;
                }
                if (d.TryGetValue(AnnualId, out p))
                {
                    _annualButton.SetTitle("Annual Plan " + p.Price, UIControlState.Normal);
                    _annualButton.Hidden = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error with GetPurchases", ex);
                new UIAlertView("Oops!", "Something went wrong, try again later.", null, "Ok").Show();
            }

            _6monthButton.Hidden = _annualButton.Hidden = false;
            _indicator.Hidden = true;

            // UpdatePurchased reads the user's properties directly, so it is called here only when
            // a user is present.
            if (_loginViewModel.User != null)
                UpdatePurchased();
        }

        void UpdatePurchased()
        {
            // Trailing '2' characters are stripped from the constant, so the stored type is
            // matched against the id without that suffix.
            if (_loginViewModel.User.HasSubscription && _loginViewModel.User.SubscriptionType == AnnualId.TrimEnd('2'))
            {
                _annualCheck.Hidden = false;
                _6monthCheck.Hidden = true;
                _6monthButton.Enabled = _annualButton.Enabled = false;
            }
            else if (_loginViewModel.User.HasSubscription && _loginViewModel.User.SubscriptionType == SixMonthId.TrimEnd('2'))
            {
                _annualCheck.Hidden = true;
                _6monthCheck.Hidden = false;
                _6monthButton.Enabled = _annualButton.Enabled = false;
            }
            else
            {
                _annualCheck.Hidden = true;
                _6monthCheck.Hidden = true;
                _6monthButton.Enabled = _annualButton.Enabled = true;
            }
        }
    }
}
