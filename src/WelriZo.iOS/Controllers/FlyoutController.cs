/*
 * Builds the app's slide-out side menu: a table of three sections (browse, app, account) under a
 * header with the user's picture, name and a settings button. The nested MenuSource fills the
 * table and handles row taps, while the controller owns the header buttons and a shared
 * subscription alert. Every destination is shown by resolving the main navigation controller from
 * the service container and replacing its whole stack, then closing the menu. Taps that need a
 * login or a subscription are gated against the login view model's current user and end in an
 * alert instead of navigation.
 */
using FlyoutNavigation;
using MonoTouch.Foundation;
using RectangleF = System.Drawing.RectangleF;
using WelriZo.Core.ViewModels;
using System;
using MonoTouch.MessageUI;
using MonoTouch.UIKit;
using Rectangle = System.Drawing.Rectangle;

namespace WelriZo.iOS
{
	/// <summary>
	/// The register name lets a storyboard create this class through the IntPtr constructor below.
	/// </summary>
	[Register ("FlyoutController")]
	public class FlyoutController : FlyoutNavigationController
	{
		/// <summary>
		/// The login and user view models are resolved once, when the field is set up, so every
		/// handler reads the same shared instances.
		/// </summary>
		private readonly LoginViewModel _loginViewModel = Core.ServiceContainer.Resolve<LoginViewModel>();
		private readonly UserViewModel _userViewModel = Core.ServiceContainer.Resolve<UserViewModel>();
		private ImageCache _cache = Core.ServiceContainer.Resolve<ImageCache>();

		/// <summary>
		/// A single alert is shared by the header buttons, the menu source and the Clicked handler
		/// wired in the constructor, so its buttons and text are configured only once.
		/// </summary>
		private UIAlertView _subscribeAlertView = new UIAlertView();

		private UIButton _profileImage = new UIButton (new RectangleF (2, 2, 56, 56));
		private UIButton _profileName = new UIButton (new Rectangle (55, 2, 160, 56));

		/// <summary>
		/// The table source only reads its layout from the switch statements below, so adding a row
		/// means updating GetCell, RowsInSection and RowSelected together.
		/// </summary>
		private class MenuSource: UITableViewSource
		{
			private const string CellName = "MenuCell";
			private readonly FlyoutController _controller;
			private readonly UIAlertView _subscribeAlertView;

			private readonly LoginViewModel _loginViewModel = Core.ServiceContainer.Resolve<LoginViewModel>();
			private readonly UserViewModel _userViewModel = Core.ServiceContainer.Resolve<UserViewModel>();

			public MenuSource (FlyoutController controller, UIAlertView subscribeAlertView)
			{
				_controller = controller;
				_subscribeAlertView = subscribeAlertView;
			}

			/// <summary>
			/// Cells are reused through one identifier and all rows share one look, so only the
			/// label text changes per index path.
			/// </summary>
			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				var cell = tableView.DequeueReusableCell (CellName);
				// Styling runs only when a cell is newly created; a dequeued cell keeps the font,
				// colours and backgrounds it was given then.
				if (cell == null) {
					cell = new UITableViewCell (UITableViewCellStyle.Default, CellName);
					cell.TextLabel.Font = Theme.RegularLargeFont;
					cell.TextLabel.TextColor = Theme.LightGray;
					cell.TextLabel.BackgroundColor = UIColor.Clear;
					cell.BackgroundView = new UIImageView {Image = Theme.RowMiddle};
					cell.SelectedBackgroundView = new UIImageView {Image = Theme.RowMiddlePress};
				}

				// Any section or row outside the counts given by RowsInSection throws instead of
				// returning a blank cell.
				switch (indexPath.Section) {
					case 0:
						switch (indexPath.Row) {
							case 0:
								cell.TextLabel.Text = "Search All Foods";
								return cell;
							case 1:
								cell.TextLabel.Text = "WelriZo News";
								return cell;
							default:
								throw new Exception ("Invalid row or section!");
						}
					case 1:
						switch (indexPath.Row) {
							case 0:
								cell.TextLabel.Text = "App Overview";
								return cell;
							case 1:
								cell.TextLabel.Text = "How Foods are Chosen";
								return cell;
							case 2:
								cell.TextLabel.Text = "About JALDEZA & Terms";
								return cell;
							case 3:
								cell.TextLabel.Text = "Invite Friends";
								return cell;
							case 4:
								cell.TextLabel.Text = "Contact Us";
								return cell;
							default:
								throw new Exception ("Invalid row or section!");
						}
					case 2:
						switch (indexPath.Row) {
							case 0:
								cell.TextLabel.Text = "Subscriptions";
								return cell;
							case 1:
								cell.TextLabel.Text = "Edit Profile";
								return cell;
							default:
								throw new Exception ("Invalid row or section!");
						}
					default:
						throw new Exception ("Invalid row or section!");
				}
			}

			/// <summary>
			/// Headers are plain labels with leading spaces for indentation; an unknown section
			/// gets an empty, unstyled label.
			/// </summary>
			public override UIView GetViewForHeader (UITableView tableView, int section)
			{
				UILabel sectionHeader = new UILabel ();

				switch (section) {					
					case 0:
						sectionHeader.Text = "  BROWSE";
						sectionHeader.Font = Theme.RegularSmallFont;
						sectionHeader.TextColor = Theme.DarkGray;
						sectionHeader.BackgroundColor = Theme.HeaderColor;
						return sectionHeader;
					case 1:
						sectionHeader.Text = "  APP";
						sectionHeader.Font = Theme.RegularSmallFont;
						sectionHeader.TextColor = Theme.DarkGray;
						sectionHeader.BackgroundColor = Theme.HeaderColor;
						return sectionHeader;
					case 2:
						sectionHeader.Text = "  ACCOUNT";
						sectionHeader.Font = Theme.RegularSmallFont;
						sectionHeader.TextColor = Theme.DarkGray;
						sectionHeader.BackgroundColor = Theme.HeaderColor;
						return sectionHeader;
					default:
						return sectionHeader;
				}
			}

			public override int NumberOfSections (UITableView tableView)
			{
				return 3;
			}

			/// <summary>
			/// These counts (2, 5, 2) must match the cases in GetCell, which throws for any other
			/// row.
			/// </summary>
			public override int RowsInSection (UITableView tableview, int section)
			{
				switch (section) {
					case 0:
						return 2;
					case 1:
						return 5;
					case 2:
		                return 2;
					default:
						return 0;
				}
			}

			public override float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
			{
				return 44;
			}

			/// <summary>
			/// Row taps first pass two gates and then navigate by replacing the main navigation
			/// stack, so no back history is kept from the menu.
			/// </summary>
			public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
			{
				// The row is deselected straight away, because the menu stays on screen when the
				// mail or alert paths run.
				tableView.DeselectRow (indexPath, true);

				// As written, this gate matches only section 2, row 1 (Edit Profile). A logged-in
				// user without a subscription gets an alert and nothing opens.
				if (_loginViewModel.User != null && !_loginViewModel.User.HasSubscription && !(indexPath.Section == 0 && indexPath.Row == 1) && (indexPath.Section == 2 && indexPath.Row == 1)) {
					new UIAlertView ("Login Required!", "Please buy an annual subscription to view products, brands, ratings, read user reviews, and availability details. Your subscription will support the ongoing product research by the Ixvirex A. Price Foundation!", null, "Ok").Show ();
					return;
				};

				// For the same row with no user at all, the shared subscription alert offers login
				// or purchase instead.
				if (_loginViewModel.User == null && !(indexPath.Section == 0 && indexPath.Row == 1) && (indexPath.Section == 2 && indexPath.Row == 1)) {
					_subscribeAlertView.Show ();
					return;
				};

				// The navigation controller is looked up on every tap; it registers itself in its
				// own constructor.
				var navController = Core.ServiceContainer.Resolve<MainNavController>();

				switch(indexPath.Section) {
					// Browse section:
					case 0:
						switch (indexPath.Row) {
							case 0:
								navController.SetViewControllers (new UIViewController[] {
									_controller.Storyboard.InstantiateViewController<HomeController> ()
								}, true);
								_controller.HideMenu ();
								break;

							case 1:
								navController.SetViewControllers (new UIViewController[] {
									_controller.Storyboard.InstantiateViewController<NewsController> ()
								}, true);
								_controller.HideMenu ();
								break;
						};
						break;
					// App section:
					case 1:
						switch (indexPath.Row) {
							case 0:
								// The home screen is put on the stack before ShowOverview is
								// called, so the overview opens on a controller that is already
								// being shown.
								var viewController = _controller.Storyboard.InstantiateViewController<HomeController>();
								navController.SetViewControllers (new UIViewController[] {
									viewController
								}, true);
								viewController.ShowOverview();
								_controller.HideMenu ();
								break;

							case 1:
								navController.SetViewControllers (new UIViewController[] {
									_controller.Storyboard.InstantiateViewController<GuideController> ()
								}, true);
								_controller.HideMenu ();
								break;

							case 2:
								navController.SetViewControllers (new UIViewController[] {
									_controller.Storyboard.InstantiateViewController<AboutController> ()
								}, true);
								_controller.HideMenu ();
								break;

							case 3:
								navController.SetViewControllers (new UIViewController[] {
									_controller.Storyboard.InstantiateViewController<InviteController> ()
								}, true);
								_controller.HideMenu ();
								break;
							case 4:
								// The mail composer is presented only when the device can send
								// mail; otherwise an alert is shown and the menu stays open.
								if (MFMailComposeViewController.CanSendMail) 
								{
									var email = new ComposeEmailController ();
									var toRecipents = new string[] { "contact@foodguide.example" };
									email.SetToRecipients (toRecipents);
									navController.PresentViewController (email, true, null);

								}
								else
								{
									new UIAlertView("Sorry!", "You don't have email setup.", null, "Ok").Show();
								}
								break;
						};
						break;

					// Account Section:
					case 2:
						switch (indexPath.Row) {
							case 0:
								navController.SetViewControllers (new UIViewController[] {
									_controller.Storyboard.InstantiateViewController<SubscriptionsController> ()
								}, true);
								_controller.HideMenu ();
								break;

							case 1:
								// The profile editor reads the shared user view model, so the
								// current login user is copied there before the editor is
								// presented modally.
								_userViewModel.User = _loginViewModel.User;
								navController.PresentViewController (_controller.Storyboard.InstantiateViewController<EditProfileController> (), true, null);

								_controller.HideMenu ();
								break;
						};
						break;
					default: break;
				}
			}
		}

		/// <summary>
		/// The controller registers itself first, so the menu button built by MainNavController can
		/// resolve it later to open the menu.
		/// </summary>
		public FlyoutController (IntPtr handle):base(handle)
		{
			Core.ServiceContainer.Register<FlyoutController> (this);

			// Instantiating MainNavController here runs its constructor, which registers it in the
			// container that all menu handlers resolve from.
			ChildController = Storyboard.InstantiateViewController<MainNavController> ();

			NavigationController.NavigationBarHidden = true;

			TableViewController.NavigationItem.TitleView = new UIView () { Hidden = true };

			_subscribeAlertView.Title = "Subscription Required";
			_subscribeAlertView.Message = "Please login to your account or buy a subscription to view products, brands, ratings, read user reviews, and availability details. Your subscription will support the ongoing product research by the Ixvirex A. Price Foundation!";
			_subscribeAlertView.AddButton ("No Thanks");
			_subscribeAlertView.AddButton ("Continue");
			// Index 0 is "No Thanks" and index 1 is "Continue", in the order the buttons were
			// added.
			_subscribeAlertView.CancelButtonIndex = 0;

			// "Continue" sends a logged-in user without a subscription to the subscriptions screen
			// and anyone else to the Facebook login screen, then closes the menu.
			_subscribeAlertView.Clicked += (sender, e) => {
				if (e.ButtonIndex == 0) {
					_subscribeAlertView.DismissWithClickedButtonIndex (1, true);
					return;
				}

				if (_loginViewModel.User != null && !_loginViewModel.User.HasSubscription) {
					var navController = Core.ServiceContainer.Resolve<MainNavController>();
					navController.SetViewControllers (new UIViewController[] {
						Storyboard.InstantiateViewController<SubscriptionsController> ()
					}, true);
					HideMenu ();
				} else {
					var navController = Core.ServiceContainer.Resolve<MainNavController>();
					navController.SetViewControllers (new UIViewController[] {
						Storyboard.InstantiateViewController<FacebookLoginController> ()
					}, true);					
					HideMenu ();
				}
			};

			// The source receives the shared alert so that row taps and header taps show the same
			// dialog.
			NavigationTableView.Source = new MenuSource(this, _subscribeAlertView);
		}

		/// <summary>
		/// The header is rebuilt here in a 260-point-wide view, with the settings button pinned to
		/// its right edge and the picture and name on the left.
		/// </summary>
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			var userHeader = new UIView (new RectangleF (0, 0, 260, 60));

			// The picture button is clipped with a 28-point corner radius on a 56-point square,
			// which draws it as a circle.
			_profileImage = new UIButton (new RectangleF (2, 2, 56, 56));
			_profileImage.ClipsToBounds = true;
			_profileImage.Layer.CornerRadius = 28f;
			_profileImage.SetImage (UIImage.FromFile ("profile_frame.png"), UIControlState.Normal);

			_profileName.Font = Theme.RegularLargeFont;
			_profileName.SetTitleColor (Theme.LightGray, UIControlState.Normal);
			_profileName.SetTitleColor (Theme.DarkGray, UIControlState.Highlighted);

			// With the 260-point header the settings button sits at x = 260 - 60 = 200.
			var editButton = new UIButton (new RectangleF (userHeader.Frame.Width - 60, 0, 60, 60));
			editButton.ContentMode = UIViewContentMode.Center;
			editButton.SetImage (UIImage.FromFile ("icon_settings.png"), UIControlState.Normal);

			// Settings needs only a login, not a subscription, unlike the profile picture and name
			// below.
			editButton.TouchUpInside += (sender, e) => {
				if (_loginViewModel.User == null) {
					_subscribeAlertView.Show ();
					return;
				};
				
				var navController = Core.ServiceContainer.Resolve<MainNavController>();
				
				navController.SetViewControllers (new UIViewController[] {
					Storyboard.InstantiateViewController<SettingsController> ()
				}, true);
				
				HideMenu ();
			};

			// The picture and the name open the same profile screen, and both need a user who has
			// a subscription.
			_profileImage.TouchUpInside += (sender, e) => {
				if (_loginViewModel.User == null || !_loginViewModel.User.HasSubscription) {
					_subscribeAlertView.Show ();
					return;					
				};

				var navController = Core.ServiceContainer.Resolve<MainNavController>();

				_userViewModel.User = _loginViewModel.User;

				navController.SetViewControllers (new UIViewController[] {
					Storyboard.InstantiateViewController<UserProfileController> ()
				}, true);

				HideMenu ();
			};

			_profileName.TouchUpInside += (sender, e) => {
				if (_loginViewModel.User == null || !_loginViewModel.User.HasSubscription) {
					_subscribeAlertView.Show ();
					return;					
				};

				var navController = Core.ServiceContainer.Resolve<MainNavController>();

				_userViewModel.User = _loginViewModel.User;

				navController.SetViewControllers (new UIViewController[] {
					Storyboard.InstantiateViewController<UserProfileController> ()
				}, true);

				HideMenu ();
			};

			userHeader.AddSubview (_profileImage);
			userHeader.AddSubview (_profileName);
			userHeader.AddSubview (editButton);

			TableViewController.TableView.SeparatorStyle = UITableViewCellSeparatorStyle.None;
			TableViewController.TableView.TableHeaderView = userHeader;
		}

		/// <summary>
		/// Refreshes the header from the current login user. The cache may return null and later
		/// deliver the image through the callback, so the default picture is shown until then.
		/// </summary>
		private void UpdateUser ()
		{
			if (_loginViewModel.User != null && !string.IsNullOrEmpty(_loginViewModel.User.ThumbnailUrl)) {
				// The callback sets the downloaded image as the background once the cache has
				// loaded it.
				var image = _cache.LoadImage (_loginViewModel.User.ThumbnailUrl,
					                    i => _profileImage.SetBackgroundImage (i, UIControlState.Normal));
				_profileImage.SetBackgroundImage (image ?? Theme.DefaultUserProfile, UIControlState.Normal);
			
			} else {
				_profileImage.SetBackgroundImage (Theme.DefaultUserProfile, UIControlState.Normal);
			}

			if (_loginViewModel.User != null) {
				_profileName.SetTitle (_loginViewModel.User.Name, UIControlState.Normal);
			} else {
				_profileName.SetTitle (string.Empty, UIControlState.Normal);
			}
		}

		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);

			UpdateUser ();
		}

		/// <summary>
		/// The header is refreshed before the menu opens, so a login or logout made elsewhere shows
		/// up without reloading the view.
		/// </summary>
		public override void ShowMenu ()
		{
			UpdateUser ();

			base.ShowMenu ();
		}

		/// <summary>
		/// The menu allows every orientation, while MainNavController limits its own screens to
		/// portrait.
		/// </summary>
		public override UIInterfaceOrientationMask GetSupportedInterfaceOrientations()
		{
			return UIInterfaceOrientationMask.All;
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
	}
}
