/*
 * Shows one product as a header (name, star rating, quality badge, cover image) over a table of
 * brand, ordering options, user reviews and the person who added it. ViewDidLoad keeps the product
 * from the resolved ProductViewModel. ViewWillAppear writes that product back, refreshes the
 * header and then awaits the reviews before reloading the table. The share button opens an action
 * sheet that can email a new photo, suggest a product, flag it or share it. The nested TableSource
 * sizes and fills the table from view models resolved through ServiceContainer, and it starts
 * segues on this controller when rows are selected.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

using System.Runtime.CompilerServices;

using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.MessageUI;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using Xamarin.Media;
using Console = System.Console;

namespace WelriZo.iOS
{
	[Register("ProductController")]
	public partial class ProductController : BaseController
	{
		private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();
		private readonly RateProductViewModel _rateViewModel = ServiceContainer.Resolve<RateProductViewModel>();
		private readonly ISettings _settings = ServiceContainer.Resolve<ISettings>();
		private readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();
		/// <summary>
		/// Blank view that becomes the table footer while the keyboard is up. OnKeyboardChanged
		/// sizes it to the keyboard height so the table can scroll its content above the keyboard.
		/// </summary>
		private UIView _keyboardFooter;
		private MediaPicker _picker = new MediaPicker();
		/// <summary>
		/// Product captured in ViewDidLoad. ViewWillAppear writes it back into
		/// ProductViewModel.Product before anything else in that method reads the property.
		/// </summary>
		private Product _product;
		#region Constructors
		public ProductController(IntPtr handle) : base (handle, null, true)
		{
			Title = "Product";
		}
		#endregion

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			_product = _productViewModel.Product;
			_pendingApprovalLabel.Font = Theme.RegularSmallFont;
			_productLabel.TextColor = Theme.DarkGray;
			_productLabel.Font = Theme.BoldMediumFont;
			_ratingView.FilledStar = Theme.WhiteStar;
			_ratingView.EmptyStar = Theme.TransparentStar;
			_ratingView.TextColor = UIColor.White;
			_ratingView.Rating = _productViewModel.Product.Rating;
			// When Reviews is null the count is 0 rather than a null dereference.
			_ratingView.NumberOfRatings = _productViewModel.Product.Reviews == null ? 0 : _productViewModel.Product.Reviews.Length;

			_tableView.Source = new TableSource(this);

			_qualityButton.Font = Theme.BoldSmallFont;
			_qualityButton.SetTitleColor(UIColor.White, UIControlState.Normal);

			_popUpLabel.Font = _tapToExitLabel.Font = Theme.BoldLargeFont;
			// The tutorial pop-up stays hidden once the Tutorial4 setting is true; otherwise it is
			// handed to the nav controller below.
			if (_settings.Tutorial4)
				_popUp.Hidden = true;

			// Frame is a struct copy, so the 44-point taller rectangle must be assigned back to
			// take effect.
			var r = _tableView.Frame;
			r.Height += 44;
			_tableView.Frame = r;

            // A new action sheet is built on every tap. Its button indices 0–5 follow the
            // AddButton order, and the switch below relies on that order.
            NavigationItem.RightBarButtonItem = new UIBarButtonItem(Theme.ShareButton, UIBarButtonItemStyle.Plain, (a, b) =>
             {
                 var actionSheet = new UIActionSheet(string.Empty);
                 actionSheet.AddButton("Upload New Photo");
                 actionSheet.AddButton("Suggest a Product");
                 actionSheet.AddButton("Flag Product");
                 actionSheet.AddButton("Share to Facebook");
                 actionSheet.AddButton("Share to Email");
                 actionSheet.AddButton("Cancel");
                 // Index 2 is "Flag Product", shown as destructive; index 5 is "Cancel".
                 actionSheet.DestructiveButtonIndex = 2;
                 actionSheet.CancelButtonIndex = 5;
                 actionSheet.Clicked += (sender, e) =>
                 {
                     switch (e.ButtonIndex)
                     {
						case 0:
						{
							// With no camera the photo library opens at once. Otherwise a second
							// sheet asks for the source, and OnDismissed acts on the answer.
							if (!_picker.IsCameraAvailable) {
								PickPhoto();
							} else {
								var photoSheet = new UIActionSheet ("Choose Photo From:", null, "Cancel", null, "Camera", "Photos");
								photoSheet.Dismissed += OnDismissed;
								photoSheet.ShowInView (View);
							}
							break;
						}
                         case 1:
                             // The suggestion screen receives a Brand made only from the product's
                             // brand id and name.
                             _productViewModel.Brand = new Brand {Id = _productViewModel.Product.BrandId, Name = _productViewModel.Product.BrandName};
                             PerformSegue("ProductGuideScreen", this);
                             break;
                         case 2:
                             PresentViewController(Storyboard.InstantiateViewController<FlagController>(), true, null);
                             break;
                         case 3:
                             // A screenshot of the header region under the cover image is passed
                             // only when a cover image has loaded; otherwise null is passed.
                             _productViewModel.Product.ShareToFacebook(this, _backgroundImage.Image == null ? null : _tableView.TableHeaderView.ToScreenshot(_backgroundImage.Frame));
                             break;
                         case 4:
                             if (MFMailComposeViewController.CanSendMail)
                                 _productViewModel.Product.ShareByEmail(this, _backgroundImage.Image == null ? null : _tableView.TableHeaderView.ToScreenshot(_backgroundImage.Frame));
                             else
                                 (new UIAlertView("Sorry!", "You don't have email setup.", null, "Ok", null)).Show();
                             break;
                     }
                 };
                 actionSheet.ShowInView(View);
             });
            NavigationItem.RightBarButtonItem.SetBackgroundImage(Theme.ClearImage, UIControlState.Normal, UIBarMetrics.Default);
			NavigationItem.RightBarButtonItem.TintColor = UIColor.White;

			_keyboardFooter = new UIView { BackgroundColor = UIColor.Clear };

			var nav = NavigationController as MainNavController;
			nav.AddTutorial(_popUp, null);
		}
		/// <summary>
		/// async void: the header is set up synchronously, and the review load finishes later,
		/// after the view may already be on screen.
		/// </summary>
		public override async void ViewWillAppear(bool animated)
		{
			_productViewModel.Product = _product;
			base.ViewWillAppear(animated);

			// Rating input is cleared on each appearance, so the unrated row starts at its short
			// height.
			_rateViewModel.Clear();
			UpdateProduct();

			// LoadCoverImage returns an image at once (null when there is none yet), and its
			// callback may deliver one later. The callback only applies it while the view is
			// loaded and in a window.
			_backgroundImage.Image = _cache.LoadCoverImage(_productViewModel.Product, i =>
			{
				if (IsViewLoaded && View.Window != null)
					_backgroundImage.Image = i;
			});

			// A null Quality, or a value with no case below, hides the badge. Nothing here
			// un-hides it.
			if (_productViewModel.Product.Quality != null)
			{
				switch (_productViewModel.Product.Quality)
				{
				case Quality.Best:
					_qualityButton.SetBackgroundImage(Theme.QualityBest, UIControlState.Normal);
					_qualityButton.SetTitle("Best", UIControlState.Normal);
					break;
				case Quality.Good:
					_qualityButton.SetBackgroundImage(Theme.QualityGood, UIControlState.Normal);
					_qualityButton.SetTitle("Good", UIControlState.Normal);
					break;
				case Quality.Avoid:
					_qualityButton.SetBackgroundImage(Theme.QualityAvoid, UIControlState.Normal);
					_qualityButton.SetTitle("Avoid", UIControlState.Normal);
					break;
				default:
					_qualityButton.Hidden = true;
					break;
				}
			}
			else
			{
				_qualityButton.Hidden = true;
			}

			// If loading reviews fails, the error is logged and an alert is shown, and the table
			// keeps its earlier data.
			try
			{
				await _productViewModel.LoadReviews();
				_tableView.ReloadData();
			}
			catch (Exception e)
			{
				Logger.Log("Error Loading Reviews", e);
				new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", null).Show();
			}
		}

		#region Send Email
		/// <summary>
		/// Handles the "Choose Photo From" sheet: index 0 is taken as Camera and index 1 as Photos.
		/// Any other index, including Cancel, does nothing.
		/// </summary>
		private void OnDismissed(object sender, UIButtonEventArgs e)
		{
			switch (e.ButtonIndex)
			{
			case 0:
				TakePhoto();
				break;
			case 1:
				PickPhoto();
				break;
			}
		}

		/// <summary>
		/// Takes a camera photo, decodes it off the UI thread and opens a mail composer. The
		/// subject is "BrandName Name", and the JPEG is attached as product.jpg. Any exception from
		/// the picker, the decoding or the composer is only written to the console.
		/// </summary>
		private async void TakePhoto()
		{
			try
			{
				var photo = await _picker.TakePhotoAsync (new StoreCameraMediaOptions ());
				var photoImage = await ToImage (photo);

				if (MFMailComposeViewController.CanSendMail)
				{
					var controller = new ComposeEmailController();
					var receipients = new[] { "photos@company.example" };
					controller.SetToRecipients(receipients);
					controller.SetSubject (_productViewModel.Product.BrandName + " " + _productViewModel.Product.Name);
					controller.AddAttachmentData (photoImage.AsJPEG(), "image/jpeg", "product.jpg");
					PresentViewController (controller, true, null);
				}
				else
					(new UIAlertView("Sorry!", "You don't have email setup.", null, "Ok", null)).Show();
			}
			catch (Exception e) 
			{
				Console.WriteLine ("Error in TakePhoto: " + e);
			}

		}
		/// <summary>
		/// Same flow as TakePhoto, but the image comes from the photo library.
		/// </summary>
		private async void PickPhoto()
		{
			try
			{
				var photo = await _picker.PickPhotoAsync ();
				var photoImage = await ToImage (photo);

				if (MFMailComposeViewController.CanSendMail)
				{
					var controller = new ComposeEmailController();
					var receipients = new[] { "photos@company.example" };
					controller.SetToRecipients(receipients);
					controller.SetSubject (_productViewModel.Product.BrandName + " " + _productViewModel.Product.Name);
					controller.AddAttachmentData (photoImage.AsJPEG(), "image/jpeg", "product.jpg");
					PresentViewController (controller, true, null);
				}
				else
					(new UIAlertView("Sorry!", "You don't have email setup.", null, "Ok", null)).Show();
			}
			catch (Exception e) 
			{
				Console.WriteLine ("Error in PickPhoto: " + e);
			}
		}
		/// <summary>
		/// Decodes on a background task. Both the MediaFile and its stream are disposed once the
		/// UIImage is built, so the caller must not reuse photo afterwards.
		/// </summary>
		private Task<UIImage> ToImage(MediaFile photo)
		{
			return Task.Factory.StartNew (() => 
			{
				using (photo)
				using (var stream = photo.GetStream ())
				{
					return stream.ToImage ();
				}
			});
		}
		#endregion

		#region Table View Controller
		/// <summary>
		/// Table layout: section 0 is the brand cell, section 1 has four availability rows, section
		/// 2 has the reviews (led by a "rate it" row when the user has not reviewed), and section 3
		/// is the added-by cell.
		/// </summary>
		public class TableSource : UITableViewSource
		{
			const string BrandCellName = "BrandCell";
			const string UserReviewCellName = "UserReviewCell";
			const string UnratedCellName = "UnratedCell";
			const string YourReviewCellName = "YourReviewCell";
			const string AddedByCellName = "AddedByCell";

			private readonly ProductController _controller;
			private readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel>();
			private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();
			private readonly BrandViewModel _brandViewModel = ServiceContainer.Resolve<BrandViewModel>();
			private readonly UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel>();
			private readonly RateProductViewModel _rateViewModel = ServiceContainer.Resolve<RateProductViewModel>();
			/// <summary>
			/// Built once in the constructor, so its title and phone message reflect the brand as
			/// it was when the source was created.
			/// </summary>
			private UIAlertView _callAlertView = new UIAlertView();

			public TableSource(ProductController controller)
			{
				_controller = controller;

				// With no brand, concatenating null gives "Would you like to call ?".
				_callAlertView.Title = "Would you like to call " + (_productViewModel.Product.Brand == null ? null : _productViewModel.Product.Brand.Name) + "?";
				if (_productViewModel.Product.Brand != null && !string.IsNullOrEmpty(_productViewModel.Product.Brand.Phone))
					_callAlertView.Message = _productViewModel.Product.Brand.Phone;
				_callAlertView.AddButton("No Thanks");
				_callAlertView.AddButton("Call");
				_callAlertView.CancelButtonIndex = 0;
				// Index 0 is "No Thanks"; any other button dials the brand's phone.
				_callAlertView.Clicked += (sender, e) =>
				{
					if (e.ButtonIndex == 0) {
						_callAlertView.DismissWithClickedButtonIndex (1, true);
					} else {
						_productViewModel.Product.Brand.Phone.DialPhoneNumber ();
					}
				};
			}

			/// <summary>
			/// True when the logged-in user's id is among the review authors. Reviews without a
			/// user are skipped, and null Reviews gives false.
			/// </summary>
			public bool UserHasReviewed
			{
				get { return _productViewModel.Reviews == null ? false : _productViewModel.Reviews.Where(r => r.User != null).Select(r => r.User.Id).Contains(_loginViewModel.User.Id); }
			}
			/// <summary>
			/// Returns 1 section when there is neither a user nor a brand, 4 when both exist, and 3
			/// otherwise. For example, a brand with no user gives sections 0–2.
			/// </summary>
			public override int NumberOfSections(UITableView tableView)
			{
				if (_productViewModel.Product.User == null && _productViewModel.Product.Brand == null)
					return 1;
				else if (_productViewModel.Product.Brand != null && _productViewModel.Product.User != null)
					return 4;
				return 3;
			}

			/// <summary>
			/// In section 2, one extra row is added for the unrated cell unless the user has
			/// already reviewed. For example, 3 reviews and no review by this user gives 4 rows;
			/// with a review by this user it gives 3.
			/// </summary>
			public override int RowsInSection(UITableView tableview, int section)
			{
				switch(section)
				{
				case 0:
					return 1;
				case 1:
					return 4;
				case 2:
					if (_productViewModel.Reviews == null)
						return UserHasReviewed ? 0 : 1;
				
					if (UserHasReviewed)
						return _productViewModel.Reviews.Length;
					return _productViewModel.Reviews.Length + 1;
				case 3:
					return 1;
				}
				return 0;
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
			{
				switch(indexPath.Section)
				{
				case 0:
				{
					// The brand cell is dequeued even without a brand; it is only updated when a
					// brand exists.
					var cell = tableView.DequeueReusableCell(BrandCellName) as BrandCell;
					if (_productViewModel.Product.Brand != null)
						cell.Update(_productViewModel.Product.Brand, true);
					return cell;
				}
				case 1:
				{
					// Availability cells are created fresh on each call, never dequeued.
					var cell = new UITableViewCell();
					switch (indexPath.Row)
					{
					case 0:
						cell.ImageView.Image = new UIImage("icon_call.png");
						cell.TextLabel.Text = "Order by Phone";
						cell.TextLabel.Font = Theme.BoldMediumFont;
						cell.TextLabel.TextColor = Theme.LightGray;
						return cell;
					case 1:
						cell.ImageView.Image = new UIImage("icon_website.png");
						cell.TextLabel.Text = "Order Online";
						cell.TextLabel.Font = Theme.BoldMediumFont;
						cell.TextLabel.TextColor = Theme.LightGray;
						return cell;
					case 2:
						cell.ImageView.Image = new UIImage("icon_store.png");
						cell.TextLabel.Text = "Available in Stores";
						cell.TextLabel.Font = Theme.BoldMediumFont;
						cell.TextLabel.TextColor = Theme.LightGray;
						return cell;
					case 3:
						cell.ImageView.Image = new UIImage("icon_website.png");
						cell.TextLabel.Text = "Available in Online Stores";
						cell.TextLabel.Font = Theme.BoldMediumFont;
						cell.TextLabel.TextColor = Theme.LightGray;
						return cell;
					default:
						throw new Exception();
					}
				}
				case 2:
				{
					// When the user has reviewed there is no unrated row, so the row is shifted by
					// one and row-1 indexes Reviews directly. Reviewed: row 0 → 1 → Reviews[0].
					// Not reviewed: row 0 is the unrated cell, and row 2 → Reviews[1].
					var row = indexPath.Row;
					if (UserHasReviewed)
						row++;

					if (row == 0)
					{
						var cell = tableView.DequeueReusableCell(UnratedCellName) as UnratedCell;
						cell.Update(_controller, tableView, indexPath);
						return cell;
					}
					else
					{
						var cell = tableView.DequeueReusableCell(UserReviewCellName) as UserReviewCell;
						cell.Update(_productViewModel.Reviews[row-1]);
						return cell;
					}
				}
				case 3:
				{
					var cell = tableView.DequeueReusableCell(AddedByCellName) as AddedByCell;
					cell.Update(_productViewModel.Product);
					return cell;
				}
				default:
					throw new Exception("Invalid row or section!");
				}
			}

			/// <summary>
			/// Section 0 gets no header. The availability header collapses when there is no brand;
			/// every other section gets a 20-point header.
			/// </summary>
			public override float GetHeightForHeader(UITableView tableView, int section)
			{
				if (section == 0)
					return 0;
				if (section == 1 && _productViewModel.Product.Brand == null)
					return 0;
				return 20;
			}

			/// <summary>
			/// All four availability rows always exist. A row gets height 0 when the brand lacks
			/// that channel, or when there is no brand, so it takes no space.
			/// </summary>
			public override float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
			{
				switch(indexPath.Section)
				{
				case 0:
					return 100;
				case 1:
					if (_productViewModel.Product.Brand == null)
						return 0;
					switch(indexPath.Row)
					{
					case 0:
						if (_productViewModel.Product.Brand.IsAvailableByPhone)
							return 60;
						return 0;
					case 1:
						if (_productViewModel.Product.Brand.IsAvailableOnline)
							return 60;
						return 0;
					case 2:
						if (_productViewModel.Product.Brand.IsStoreOrFarmersMarket)
							return 60;
						return 0;
					case 3:
						if (_productViewModel.Product.Brand.IsAvailableByThirdParties)
							return 60;
						return 0;
					default:
						return 88;
					}
				case 2:
				{
					// Uses the same row shift as GetCell so heights line up with the cells.
					var row = indexPath.Row;
					if (UserHasReviewed)
						row++;

					if (row == 0)
					{
						// The unrated cell grows from 100 to 270 once a rating above 0 has been
						// chosen.
						return _rateViewModel.Rating != null && _rateViewModel.Rating > 0 ? 270 : 100;
					}
					else
					{
						// A review cell is dequeued only to measure the height this review needs.
						var cell = tableView.DequeueReusableCell(UserReviewCellName) as UserReviewCell;
						var review = _productViewModel.Reviews[row-1];
						return cell.GetHeight(review);
					}
				}
				case 3:
					return 100;
				default:
					return 100;
				}
			}
			/// <summary>
			/// The leading spaces in each title act as left padding. Section 0 gets an empty label,
			/// which is not visible because its header height is 0.
			/// </summary>
			public override UIView GetViewForHeader(UITableView tableView, int section)
			{
				var view = new UILabel();

				switch (section)
				{
				case 1:
					view.Text = "  AVAILABILITY";
					view.Font = Theme.RegularSmallFont;
					view.TextColor = Theme.DarkGray;
					view.BackgroundColor = Theme.HeaderColor;
					return view;
				case 2:
					view.Text = "  USER REVIEWS";
					view.Font = Theme.RegularSmallFont;
					view.TextColor = Theme.DarkGray;
					view.BackgroundColor = Theme.HeaderColor;
					return view;
				case 3:
					view.Text = "  THIS PRODUCT WAS ADDED BY";
					view.Font = Theme.RegularSmallFont;
					view.TextColor = Theme.DarkGray;
					view.BackgroundColor = Theme.HeaderColor;
					return view;
				}
				return view;
			}

			/// <summary>
			/// async void: in section 0 the segue to BrandScreen runs only after LoadBrand
			/// succeeds. A failure logs the error and shows an alert instead.
			/// </summary>
			public override async void RowSelected(UITableView tableView, NSIndexPath indexPath)
			{
				tableView.DeselectRow(indexPath, false);

				if (indexPath.Section == 0)
				{
					try
					{
						await _brandViewModel.LoadBrand(_productViewModel.Product.BrandId);
						_controller.PerformSegue("BrandScreen", this);
					}
					catch (Exception e)
					{
						Logger.Log("Error Loading Brand", e);
						new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", null).Show();
					}
				}
				if (indexPath.Section == 1)
				{
					if (indexPath.Row == 0)
					{
						_callAlertView.Show();
						return;
					}
					else if (indexPath.Row == 1)
					{
						if (_productViewModel.Product.Brand != null && !string.IsNullOrEmpty(_productViewModel.Product.Brand.Website))
						{
							var uri = _productViewModel.Product.Brand.Website;
							if (!uri.StartsWith("http://") && !uri.StartsWith("https://") && !string.IsNullOrEmpty(uri))
								uri = "http://" + uri;
							
							try
							{
								UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(uri));
							}
							catch (Exception e)
							{
								Logger.Log("Error opening website", e);
								new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", null).Show();
							}
						}
						return;
					}
					else if (indexPath.Row == 2)
					{
						if (_productViewModel.Product.Brand != null && !string.IsNullOrEmpty(_productViewModel.Product.Brand.StoreWebsite))
						{
							var uri = _productViewModel.Product.Brand.StoreWebsite;
							if (!uri.StartsWith("http://") && !uri.StartsWith("https://") && !string.IsNullOrEmpty(uri))
								uri = "http://" + uri;
							
							try
							{
								UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(uri));
							}
							catch (Exception e)
							{
								Logger.Log("Error opening website", e);
								new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", null).Show();
							}
						}
						return;
					}
					else if (indexPath.Row == 3)
					{
						// Opens a web search for the brand name, which is escaped so spaces and
						// symbols survive in the query.
						var uri = "https://www.google.com/#q=" + Uri.EscapeDataString(_productViewModel.Product.Brand.Name);

						try
						{
							UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(uri));
						}
						catch (Exception e)
						{
							Logger.Log("Error opening website", e);
							new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", null).Show();
						}
						return;
					}
				}
				// Tapping the unrated row does nothing here; that cell handles its own input.
				if (indexPath.Section == 2 && indexPath.Row == 0 && !UserHasReviewed)
				{
					return;
				}
				if (indexPath.Section == 2)
				{
					// Maps the tapped row to a review. Without a prior review, row 1 → Reviews[0];
					// with one, row 0 → Reviews[0].
					if (!UserHasReviewed)
						_userViewModel.User = _productViewModel.Reviews[indexPath.Row-1].User;
					else
						_userViewModel.User = _productViewModel.Reviews[indexPath.Row].User;

					_controller.PerformSegue("UserScreen", this);
				}
			}
		}
		#endregion

		/// <summary>
		/// Pushes the current product into the rating view model and sets the quality category from
		/// its CategoryId. It then refreshes the star rating and name label.
		/// </summary>
		public void UpdateProduct()
		{
			_rateViewModel.Product = _productViewModel.Product;
			_productViewModel.QualityCategoryId = _productViewModel.Product.CategoryId;
			_ratingView.Rating = _productViewModel.Product.Rating;

			_productLabel.Text = _productViewModel.Product.Name;
		}

		/// <summary>
		/// While the keyboard is visible, a footer of the keyboard's height makes room to scroll,
		/// and the table jumps to its first row. When the keyboard hides, the footer is removed.
		/// </summary>
		protected override void OnKeyboardChanged(bool visible, float height)
		{
			base.OnKeyboardChanged(visible, height);

			if (visible)
			{
				_keyboardFooter.Frame = new RectangleF(0, 0, View.Frame.Width, height);
				_tableView.TableFooterView = _keyboardFooter;
				_tableView.ScrollToRow(NSIndexPath.FromRowSection(0,0), UITableViewScrollPosition.Top, true);
			}
			else
			{
				_tableView.TableFooterView = null;
			}
		}
	}
}
