/*
 * Shows one brand's screen: its name, a background photo, call and website buttons, and a
 * two-section table of availability options and the brand's products. Brand and product data come
 * from view models resolved through ServiceContainer, and the nested TableSource resolves its own
 * references the same way. ViewDidLoad wires every handler once. ViewWillAppear refreshes button
 * visibility, name and photo, then awaits LoadProducts before reloading the table. The share
 * button's action sheet routes to photo upload, a product-suggestion segue, the flag screen or
 * sharing. Photo upload goes from MediaPicker through a background UIImage conversion into a mail
 * composer that carries the photo as a JPEG attachment.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using WelriZo.Core;
using Xamarin.Media;

namespace WelriZo.iOS
{
	/// <summary>
	/// The registered name lets the Objective-C runtime, and so the storyboard, create this class.
	/// </summary>
	[Register("BrandController")]
	public class BrandController : BaseController
	{
		/// <summary>
		/// These are resolved when the controller is constructed, and ViewDidLoad dereferences
		/// Brand at once, so Brand must already be set before the view loads.
		/// </summary>
		private readonly BrandViewModel _brandViewModel = ServiceContainer.Resolve<BrandViewModel>();
		private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();
		private readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();
		/// <summary>
		/// One picker is kept for the controller's lifetime; its camera check and both photo calls
		/// use it.
		/// </summary>
		private MediaPicker _picker = new MediaPicker();
		/// <summary>
		/// Built once in ViewDidLoad and shown again on every tap of the call button.
		/// </summary>
		private UIAlertView _callAlertView = new UIAlertView();

		/// <summary>
		/// Called with the native handle when the storyboard creates the controller.
		/// </summary>
		public BrandController(IntPtr handle) : base(handle)
		{
			Title = "Brand";
		}

		[Outlet]
		private UIImageView _backgroundImage { get; set; }

		[Outlet]
		private UILabel _brandLabel { get; set; }

		[Outlet]
		private UIButton _callButton { get; set; }

		[Outlet]
		private UITableView _tableView { get; set; }

		[Outlet]
		private UIButton _websiteButton { get; set; }

		public override void ViewDidLoad()
		{

			base.ViewDidLoad();

			// Name and phone are copied into the alert now, so later changes to Brand are not
			// reflected in it.
			this._callAlertView.Title = "Would you like to call " + this._brandViewModel.Brand.Name + "?";
			if (this._brandViewModel.Brand.Phone != null)
				this._callAlertView.Message = this._brandViewModel.Brand.Phone;
			this._callAlertView.AddButton ("No Thanks");
			this._callAlertView.AddButton ("Call");
			// Buttons are indexed in AddButton order: 0 is "No Thanks" (cancel) and 1 is "Call",
			// the only index that dials.
			this._callAlertView.CancelButtonIndex = 0;
			this._callAlertView.Clicked += (sender, e) => {

				if (e.ButtonIndex == 0) {
					this._callAlertView.DismissWithClickedButtonIndex(1, true);
				}
				else
				{
					this._brandViewModel.Brand.Phone.DialPhoneNumber();
				}
			};

			// A new action sheet is built on each tap, so its Clicked handler is attached only
			// once per sheet.
			this.NavigationItem.RightBarButtonItem = new UIBarButtonItem(Theme.ShareButton, UIBarButtonItemStyle.Plain, (a, b) => {
				var actionSheet = new UIActionSheet("");
				actionSheet.AddButton("Upload New Photo");
				actionSheet.AddButton("Suggest a Product");
				actionSheet.AddButton("Flag Brand");
				actionSheet.AddButton("Share to Facebook");
				actionSheet.AddButton("Share to Email");
				actionSheet.AddButton("Cancel");
				// Indexes follow the AddButton order above; 2 "Flag Brand" is drawn as
				// destructive, and 5 "Cancel" matches no case in the switch below, so it does
				// nothing.
				actionSheet.DestructiveButtonIndex = 2;
				actionSheet.CancelButtonIndex = 5;

				actionSheet.Clicked += (sender, e) =>
				{

					switch(e.ButtonIndex)
					{
					case 0:
						// Without a camera it goes straight to the photo library; otherwise the
						// user picks the source.
						if (!_picker.IsCameraAvailable) {
							
							PickPhoto();
						} else {
							
							var photoSheet = new UIActionSheet(
								"Choose Photo From:",
								null,
								"Cancel",
								null,
								new string[] {
									"Camera",
									"Photos"
								});
							// OnDismissed maps index 0 to Camera and 1 to Photos; any other index,
							// including Cancel, does nothing.
							photoSheet.Dismissed += OnDismissed;
							photoSheet.ShowInView(View);

						}

						break;
					case 1:
						// The shared view model is filled with this brand before PerformSegue, so
						// it holds the brand when the segue runs.
						_productViewModel.FromHomeScreen = false;
						_productViewModel.Brand = _brandViewModel.Brand;
						PerformSegue("ProductGuideScreen", this);
						break;
					case 2:
						// The flag screen comes from the same storyboard and is presented modally,
						// marked as flagging a brand rather than a product.
						var flagController = Storyboard.InstantiateViewController<FlagController>();
						flagController.IsBrand = true;
						PresentViewController(flagController, true, null);
						break;
					case 3:
						_brandViewModel.Brand.ShareToFacebook(this, _backgroundImage.Image);
						break;
					case 4:

						// Mail sharing is offered only when the device has a mail account;
						// otherwise an alert explains why nothing happens.
						if(MonoTouch.MessageUI.MFMailComposeViewController.CanSendMail)
						{
							_brandViewModel.Brand.ShareByEmail(this, _backgroundImage.Image);
						}
						else
						{
							var alert = new UIAlertView("Sorry!", "You don't have email setup.", null, "Ok", null);
							alert.Show();
						}
						break;
					}
				};

				actionSheet.ShowInView(View);
			});
			this.NavigationItem.RightBarButtonItem.SetBackgroundImage(Theme.ClearImage, UIControlState.Normal, UIBarMetrics.Default);
			this.NavigationItem.RightBarButtonItem.TintColor = UIColor.White;

			// The chained assignment gives all three controls the same font.
			this._brandLabel.Font = this._callButton.Font = this._websiteButton.Font = Theme.BoldMediumFont;

			this._callButton.TouchUpInside += (s, e) => {
				this._callAlertView.Show();
			};

			this._websiteButton.TouchUpInside += (s, e) => 
			{
				string url = this._brandViewModel.Brand.Website;
				// Brands not available online get a search URL instead of their site; for example
				// the name "Green Farm" becomes a query ending in "Green+Farm".
				if(this._brandViewModel.Brand.IsAvailableOnline)
				{
					url = this._brandViewModel.Brand.Website;
				}
				else
				{
					url = "https://www.google.com/#q=" + this._brandViewModel.Brand.Name.Replace(" ", "+");
				}
				
				if (!(url.StartsWith ("http://") || url.StartsWith ("https://"))) {
					url = "http://" + url;
				}
				// A failure while opening the URL is logged and reported with a generic alert
				// instead of propagating.
				try 
				{
					UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(url));
				}
				catch(Exception ex)
				{
					Logger.Log ("Error opening website", ex);
					new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", null).Show ();
				}
			};

			// The source gets this controller so that its row selections can perform segues.
			this._tableView.Source = new TableSource(this);
		}

		/// <summary>
		/// async void, so the try block below is the only place that catches failures from loading
		/// products.
		/// </summary>
		public override async void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);

			// Visibility is recomputed on every appearance, so a button hidden for one brand
			// reappears for a brand that has the value.
			if (string.IsNullOrEmpty (this._brandViewModel.Brand.Phone)) 
			{
				this._callButton.Hidden = true;
			}
			else
			{
				this._callButton.Hidden = false;
			}

			if (string.IsNullOrEmpty (this._brandViewModel.Brand.Website)) 
			{
				this._websiteButton.Hidden = true;
			}
			else
			{
				this._websiteButton.Hidden = false;
			}

			this._brandLabel.Text = _brandViewModel.Brand.Name;
			// LoadImage's return value is shown immediately, and the callback assigns the image
			// again when it delivers one.
			this._backgroundImage.Image = this._cache.LoadImage(this._brandViewModel.Brand.PhotoUrl, i => this._backgroundImage.Image = i);
			
			try
			{
				// The reload must follow the await so that RowsInSection sees the loaded Products
				// array.
				await this._brandViewModel.LoadProducts(); 
				this._tableView.ReloadData();
			}
			catch(Exception e)
			{
				Logger.Log("Error Loading Products", e);
				new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", null).Show ();
			}
		}

		/// <summary>
		/// Called when the camera/photos sheet closes; the index selects the photo source.
		/// </summary>
		private void OnDismissed(object sender, UIButtonEventArgs e)
		{
			switch(e.ButtonIndex)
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
		/// async void; any exception from the camera, the conversion or the composer is only
		/// written to the console.
		/// </summary>
		private async void TakePhoto()
		{
			try
			{
				var photo = await _picker.TakePhotoAsync(new StoreCameraMediaOptions());
				// Conversion runs off the main thread; the await resumes here before the composer
				// is built.
				var image = await ToImage(photo);
				if (MonoTouch.MessageUI.MFMailComposeViewController.CanSendMail)
				{
					ComposeEmailController controller = new ComposeEmailController();
					var adress = new string[] { "photos@photo-submissions.example" };     
					controller.SetToRecipients (adress);      
					controller.SetSubject (_brandViewModel.Brand.Name);
					// The photo is sent as a JPEG named product.jpg, with the brand name as the
					// subject.
					controller.AddAttachmentData(image.AsJPEG(), "image/jpeg", "product.jpg");
					this.PresentViewController (controller, true, null);
				}
				else
				{
					var alert = new UIAlertView("Sorry!", "You don't have email setup.", null, "Ok", null);
					alert.Show();
				}
			}
			catch(Exception ex)
			{
				System.Console.WriteLine("Error in TakePhoto: " + ex);
			}
		}

		/// <summary>
		/// Same flow as TakePhoto, except the image comes from the photo library.
		/// </summary>
		private async void PickPhoto()
		{
			try
			{
				var photo = await _picker.PickPhotoAsync ();
				var image = await ToImage(photo);
				if (MonoTouch.MessageUI.MFMailComposeViewController.CanSendMail)
				{
					ComposeEmailController controller = new ComposeEmailController();
					var adress = new string[] { "photos@photo-submissions.example" };     
					controller.SetToRecipients (adress);      
					controller.SetSubject (_brandViewModel.Brand.Name);
					controller.AddAttachmentData(image.AsJPEG(), "image/jpeg", "product.jpg");
					this.PresentViewController (controller, true, null);
				}
				else
				{
					var alert = new UIAlertView("Sorry!", "You don't have email setup.", null, "Ok", null);
					alert.Show();
				}
			}
			catch(Exception ex)
			{
				System.Console.WriteLine("Error in PickPhoto: " + ex);
			}
		}

		/// <summary>
		/// Decodes the picked file on a thread-pool task; both the MediaFile and its stream are
		/// disposed once the image is built, so the photo must not be used after this call.
		/// </summary>
		private Task<UIImage> ToImage (Xamarin.Media.MediaFile photo)
		{
			return Task.Factory.StartNew(() => {
				using (photo)
				using (var s = photo.GetStream())
				return s.ToImage();
			});
		}

		/// <summary>
		/// Section 0 has four fixed availability rows that collapse to height 0 when the brand
		/// lacks that option; section 1 lists Products using ProductCell.
		/// </summary>
		public class TableSource : UITableViewSource
		{
			private const string ProductCellName = "ProductCell";
			private readonly UIViewController _controller;
			private readonly BrandViewModel _brandViewModel = ServiceContainer.Resolve<BrandViewModel> ();
			private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel> ();
			/// <summary>
			/// A separate call alert built the same way as the controller's, shown when the "Order
			/// by Phone" row is tapped.
			/// </summary>
			private UIAlertView _callAlertView = new UIAlertView();

			public TableSource (UIViewController controller)
			{
				this._controller = controller;

				this._callAlertView.Title = "Would you like to call " + this._brandViewModel.Brand.Name + "?";
				if (this._brandViewModel.Brand.Phone != null)
					this._callAlertView.Message = this._brandViewModel.Brand.Phone;
				this._callAlertView.AddButton ("No Thanks");
				this._callAlertView.AddButton ("Call");
				this._callAlertView.CancelButtonIndex = 0;
				this._callAlertView.Clicked += (sender, e) => {

					if (e.ButtonIndex == 0) {
						this._callAlertView.DismissWithClickedButtonIndex(1, true);
					}
					else
					{
						this._brandViewModel.Brand.Phone.DialPhoneNumber();
					}
				};
			}

			public override int NumberOfSections (UITableView tableView)
			{
				return 2;
			}

			public override int RowsInSection (UITableView tableview, int section)
			{
				switch (section)
				{
				case 0:
					return 4;
				case 1:
					// Before LoadProducts finishes, Products may be null, and the section then
					// shows no rows.
					return this._brandViewModel.Products == null ? 0 : this._brandViewModel.Products.Length;
				default:
					// Only sections 0 and 1 exist, matching NumberOfSections, so any other index
					// throws.
					throw new Exception();
				}
			}

			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				switch(indexPath.Section)
				{
				case 0:
					// Availability cells are created fresh on each call with a null reuse
					// identifier instead of being dequeued.
					var cell = new UITableViewCell(UITableViewCellStyle.Default, (NSString)null);
					switch(indexPath.Row)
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
					}
					throw new Exception();
				case 1:
					var product = this._brandViewModel.Products[indexPath.Row];
					// Requires a cell registered under "ProductCell" on the table; if none is
					// available, the as-cast yields null and Update fails.
					var productCell = tableView.DequeueReusableCell(ProductCellName) as ProductCell;
					productCell.Update(product);
					return productCell;
				}
				throw new Exception();
			}

			public override float GetHeightForHeader (UITableView tableView, int section) 
			{
				// With no Brand the availability header collapses, matching the zero-height rows
				// below.
				if (section == 0 && this._brandViewModel.Brand == null) 
				{
					return 0;
				}
				else 
				{
					return 20;
				}
			}

			public override UIView GetViewForHeader (UITableView tableView, int section) 
			{
				var result = new UILabel ();
				switch(section)
				{
				case 0:
					result.Text = "  AVAILABILITY";
					result.Font = Theme.RegularSmallFont;
					result.TextColor = Theme.DarkGray;
					result.BackgroundColor = Theme.HeaderColor;
					return result;
				case 1:
					result.Text = "  PRODUCTS";
					result.Font = Theme.RegularSmallFont;
					result.TextColor = Theme.DarkGray;
					result.BackgroundColor = Theme.HeaderColor;
					return result;
				default:
					return result;
				}

			}

			public override float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
			{
				switch(indexPath.Section)
				{
				case 0:
					if (this._brandViewModel.Brand == null) 
					{
						return 0;
					}
					switch(indexPath.Row)
					{
					case 0:
						// Row heights act as visibility: a brand sold only online shows row 1 at
						// 60 points and rows 0, 2 and 3 at 0.
						return (this._brandViewModel.Brand.IsAvailableByPhone ? 60 : 0);
					case 1:
						return (this._brandViewModel.Brand.IsAvailableOnline ? 60 : 0);
					case 2:
						return (this._brandViewModel.Brand.IsStoreOrFarmersMarket ? 60 : 0);
					case 3:
						return (this._brandViewModel.Brand.IsAvailableByThirdParties ? 60 : 0);
					default:
						return 88;
					}
				}
				// Product rows are 100 points high.
				return 100;
			}

			public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
			{
				// Deselecting first keeps the row from staying highlighted after the action.
				tableView.DeselectRow(indexPath, true);
				switch(indexPath.Section)
				{
				case 0:
					switch(indexPath.Row)
					{
					case 0:
						this._callAlertView.Show();
					break;
					case 1:
						// Only a non-empty Website opens, and it gets the same scheme prefixing as
						// the website button.
						if (this._brandViewModel.Brand != null && !string.IsNullOrEmpty (this._brandViewModel.Brand.Website))
						{
							var url = this._brandViewModel.Brand.Website;
							if(!(url.StartsWith ("http://") || url.StartsWith ("https://")) && !string.IsNullOrEmpty(url))
							{
								url = "http://" + url;
							}
							try 
							{
								UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(url));
							}
							catch(Exception e)
							{
								Logger.Log ("Error opening website", e);
								new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", null).Show ();
							}
						}
					break;
					case 2:
						// Same as row 1, but uses StoreWebsite.
						if (this._brandViewModel.Brand != null && !string.IsNullOrEmpty (this._brandViewModel.Brand.StoreWebsite))
						{
							var url = this._brandViewModel.Brand.StoreWebsite;
							if(!(url.StartsWith ("http://") || url.StartsWith ("https://")) && !string.IsNullOrEmpty(url))
							{
								url = "http://" + url;
							}
							try 
							{
								UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(url));
							}
							catch(Exception e)
							{
								Logger.Log ("Error opening website", e);
								new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", null).Show ();
							}
						}
					break;
					case 3:
						// Row 3 always opens a search for the brand name and does not check Brand
						// for null the way rows 1 and 2 do.
						var url2 = "https://www.google.com/#q=" + this._brandViewModel.Brand.Name.Replace(" ", "+");
						try 
						{
							UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(url2));
						}
						catch(Exception e)
						{
							Logger.Log ("Error opening website", e);
							new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", null).Show ();
						}
					break;
					}
				break;
				case 1:
					// The tapped product goes into the shared ProductViewModel before the owning
					// controller performs the segue.
					var p = this._brandViewModel.Products[indexPath.Row];
					this._productViewModel.Product = p;
					this._controller.PerformSegue("ProductScreen", this);
				break;
				}
			}
			
		}

		/// <summary>
		/// Disposes each outlet that is still set and clears it, so a second call skips them.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			if (_backgroundImage != null) {
				_backgroundImage.Dispose ();
				_backgroundImage = null;
			}

			if (_brandLabel != null) {
				_brandLabel.Dispose ();
				_brandLabel = null;
			}

			if (_callButton != null) {
				_callButton.Dispose ();
				_callButton = null;
			}

			if (_tableView != null) {
				_tableView.Dispose ();
				_tableView = null;
			}

			if (_websiteButton != null) {
				_websiteButton.Dispose ();
				_websiteButton = null;
			}
		}
	}
}
