/*
 * Shows a user's profile screen. ViewDidLoad styles the outlets once and wires a bio editor whose
 * keyboard toolbar carries Cancel and Post. ViewWillAppear runs on every appearance: it re-reads
 * the user from the shared UserViewModel, sets badge images, shows or hides owner-only controls,
 * loads the photos through ImageCache, then awaits the activity list and reloads the table. The
 * nested TableSource reads that same Activity array to count rows, pick a cell type and route
 * taps. Post copies the edited text to the label and asks the view model to save it, while Edit
 * presents a storyboard EditProfileController.
 */
using System;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.ViewModels;
using System.Drawing;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
	[Register ("UserProfileController")]
	public partial class UserProfileController : BaseController
	{
		UIToolbar _toolbar;
		UIBarButtonItem _post, _cancel;

		/// <summary>
		/// Snapshot of UserViewModel.User taken in ViewWillAppear; the thumbnail step compares it
		/// with the view model's current user before applying an image.
		/// </summary>
		User _user;
		LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel>();
		UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel>();
		ImageCache _cache = ServiceContainer.Resolve<ImageCache>();

		/// <summary>
		/// Shown in both the label and the editor when the bio is null or empty; the editor clears
		/// it when editing begins, so the placeholder is not typed into.
		/// </summary>
		const string BioPlaceholder = "You can provide a short description of yourself in this section";

		public UserProfileController (IntPtr handle) : base (handle)
		{
			Title = "User Profile";
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			_tableView.Source = new TableSource (this);

			_photo.ClipsToBounds = true;
			// With ClipsToBounds set, a radius of 40 turns an 80-point square view into a circle.
			_photo.Layer.CornerRadius = 40.0f;
			_photo.ContentMode = UIViewContentMode.ScaleAspectFill;

			// Raw cover bytes give an image straight away; ViewWillAppear may later replace it
			// from CoverPhotoUrl.
			if (_userViewModel.User.CoverPhoto != null)
				_coverPhoto.Image = UIImage.LoadFromData (NSData.FromArray (_userViewModel.User.CoverPhoto));

			_nameLabel.Font = Theme.BoldMediumFont;
			_nameLabel.Text = _userViewModel.User.Name;

			_locationLabel.Font = Theme.RegularMediumFont;
			_locationLabel.Text = _userViewModel.User.Location;

			_descriptionLabel.Font = Theme.BoldSmallFont;
			_descriptionLabel.TextColor = Theme.LightGray;

			// Full screen width and 44 points tall; it becomes the editor's input accessory view,
			// so it sits above the keyboard.
			_toolbar = new UIToolbar (new RectangleF (0.0f, 0.0f, UIScreen.MainScreen.Bounds.Width, 44.0f)) {
				TintColor = Theme.BackgroundGray
			};

			_post = new UIBarButtonItem ("Post", UIBarButtonItemStyle.Plain, OnPost);
			_cancel = new UIBarButtonItem ("Cancel", UIBarButtonItemStyle.Plain, OnCancel);

			var attributes = new UITextAttributes () {
				TextColor = Theme.DarkGray,
				TextShadowColor = UIColor.Clear,
				Font = Theme.BoldMediumFont
			};
			_post.SetTitleTextAttributes (attributes, UIControlState.Normal);
			_cancel.SetTitleTextAttributes (attributes, UIControlState.Normal);

			// The flexible space pushes Cancel to the left edge and Post to the right.
			_toolbar.Items = new UIBarButtonItem[] { _cancel, new UIBarButtonItem (UIBarButtonSystemItem.FlexibleSpace), _post };

			_editDescriptionTextView.InputAccessoryView = _toolbar;
			_editDescriptionTextView.ShouldBeginEditing = (t) => {
				
				// Only the exact placeholder text is cleared; a real bio stays so the user can
				// edit it.
				if (t.Text == BioPlaceholder)
					t.Text = string.Empty;

				// Scroll the row with the textview to the top 
				if (!Helpers.IsIPhone5)
					_tableView.SetContentOffset (new PointF (0, 44), true);

				// Returning true lets editing begin.
				return true;
			};
			_textViewBackground.Image = Theme.RowTop;

			// Reveals the editor and its background, then makes it first responder so the keyboard
			// and toolbar appear.
			_editDescriptionButton.TouchUpInside += (sender, e) => {

				_textViewBackground.Hidden = false;
				_editDescriptionTextView.Hidden = false;
				_editDescriptionTextView.BecomeFirstResponder ();
			};
		}

		public override async void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);
			_user = _userViewModel.User;

			// Owners get an Edit button; for anyone else the badge and description buttons are
			// hidden.
			bool isOwner = _user.Id == _loginViewModel.User.Id;

			// Badges
			if (_user.Badges != null) {

				// Locations Badges
				if (_user.Badges.Locations > 0 && _user.Badges.Locations < 10) {

					_badgeLocation.Image = Theme.LocationBadge;

				} else if (_user.Badges.Locations >= 10) {

					_badgeLocation.Image = Theme.LocationTenBadge;

				}

				// Reviews Badges
				if (_user.Badges.Reviews > 0 && _user.Badges.Reviews < 10) {

					_badgeStar.Image = Theme.StarBadge;

				} else if (_user.Badges.Reviews >= 10) {

					_badgeStar.Image = Theme.StarTenBadge;

				}

				// Products Badges
				if (_user.Badges.Products > 0 && _user.Badges.Products < 5) {

					_badgeBottle.Image = Theme.BottleBadge;

				} else if (_user.Badges.Products >= 5) {

					_badgeBottle.Image = Theme.BottleFiveBadge;

				}

				if (_user.Badges.Pro)
					_badgePro.Image = Theme.ProBadge;
			}

			if (isOwner) {

				this.NavigationItem.RightBarButtonItem = new UIBarButtonItem ("Edit", UIBarButtonItemStyle.Plain, OnEdit);

			} else {

				_earnBadgesButton.Hidden = true;
				_editDescriptionButton.Hidden = true;
			}

			if (string.IsNullOrEmpty (_userViewModel.User.Bio)) {

				_descriptionLabel.Text = BioPlaceholder;
				_editDescriptionTextView.Text = BioPlaceholder;

			} else {

				var bio = _userViewModel.User.Bio;
				_descriptionLabel.Text = bio;
				_editDescriptionTextView.Text = bio;
			}

			if (!string.IsNullOrEmpty (_userViewModel.User.ThumbnailUrl)) {

				// The callback sets the photo whenever the cache invokes it. A non-null return is
				// applied only if the view model still holds the user captured in _user.
				var image = _cache.LoadImage (_userViewModel.User.ThumbnailUrl, (i) => {

					_photo.Image = i;
				});

				// Ensure the loaded image is still relevant for the user we are currently showing
				if (image != null && _user == _userViewModel.User)
					_photo.Image = image;

			} else {

				_photo.Image = Theme.DefaultUserProfile;
			}

			if (!string.IsNullOrEmpty (_userViewModel.User.CoverPhotoUrl)) {

				var image = _cache.LoadImage (_userViewModel.User.CoverPhotoUrl, (i) => {

					_coverPhoto.Image = i;
				});

				// Unlike the thumbnail, the cover image is applied without the same-user check.
				if (image != null)
					_coverPhoto.Image = image;
			}

			// Fetch activity
			try {

				// The table reloads only after activity arrives. On failure the error is logged,
				// an alert is shown and the rows keep their earlier data.
				await _userViewModel.GetActivity ();

				_tableView.ReloadData ();

			} catch (Exception ex) {

				Logger.Log ("Error Loading Activity", ex);
				new UIAlertView (string.Empty, "Oops, something went wrong!", null, "Ok", null).Show ();
			}
		}

		async void OnPost(object sender, EventArgs e)
		{
			// The label shows the new text before the save is awaited.
			_descriptionLabel.Text = _editDescriptionTextView.Text;
			_editDescriptionTextView.ResignFirstResponder();

			_editDescriptionTextView.Hidden = true;
			_textViewBackground.Hidden = true;

			await _userViewModel.UpdateBio (_editDescriptionTextView.Text);
		}

		void OnCancel(object sender, EventArgs e)
		{
			// The label keeps its old text, and the editor's edits remain until the next
			// ViewWillAppear resets them.
			_editDescriptionTextView.ResignFirstResponder();

			_editDescriptionTextView.Hidden = true;
			_textViewBackground.Hidden = true;
		}

		public partial class TableSource : UITableViewSource 
		{
			const string AddedProductCellName = "AddedProductCell";
			const string ReviewedProductCellName = "ReviewedProductCell";

			UIViewController _controller;
			ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();
			BrandViewModel _brandViewModel = ServiceContainer.Resolve<BrandViewModel>();
			UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel>();

			public TableSource(UIViewController controller) {
				_controller = controller;
			}
			public override System.Int32 RowsInSection (UITableView tableview, System.Int32 section)
			{
				// One section, with zero rows until Activity has been fetched.
				return _userViewModel.Activity == null ? 0 : _userViewModel.Activity.Length;
			}

			public override float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
			{
				// Every row has a fixed height of 100 points, whatever the activity type.
				return 100f;
			}

			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				// AddBrand and AddProduct share AddedProductCell, ReviewProduct uses
				// ReviewedProductCell, and any other type throws.
				switch (_userViewModel.Activity[indexPath.Row].Type)
				{
				case ActivityType.AddBrand:
					var addedBrand = tableView.DequeueReusableCell (AddedProductCellName) as AddedProductCell;
					addedBrand.Update (_userViewModel.Activity [indexPath.Row]);
					return addedBrand;
				case ActivityType.AddProduct:
					var addedProduct = tableView.DequeueReusableCell (AddedProductCellName) as AddedProductCell;
					addedProduct.Update (_userViewModel.Activity [indexPath.Row]);
					return addedProduct;
				case ActivityType.ReviewProduct:
					var reviewedProduct = tableView.DequeueReusableCell (ReviewedProductCellName) as ReviewedProductCell;
					reviewedProduct.Update (_userViewModel.Activity [indexPath.Row]);
					return reviewedProduct;
				default:
					throw new Exception ();
				}
			}

			public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
			{
				// Brand additions go to the brand handler, and both product activity types go to
				// the product handler.
				var activity = _userViewModel.Activity [indexPath.Row];
				switch (activity.Type)
				{
				case ActivityType.AddBrand:
					OnBrandSelected (activity);
					break;
				case ActivityType.AddProduct:
				case ActivityType.ReviewProduct:
					OnProductSelected (activity);
					break;
				default:
					throw new Exception ();
				}
			}
		}

		void OnEdit(object sender, EventArgs e)
		{
			// Creates the edit screen from the storyboard by type and presents it modally over
			// this profile.
			var editController = Storyboard.InstantiateViewController<EditProfileController>();

			this.PresentViewController (editController, true, null);
		}
	}
}
