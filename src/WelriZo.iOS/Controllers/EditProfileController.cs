/*
 * A profile-editing screen: a five-section table of text fields and photo cells writes the user's
 * edits into a UserViewModel, and the Save button sends them with UpdateUser before dismissing.
 * The controller and its nested TableSource each resolve UserViewModel from ServiceContainer. Text
 * fields copy their text into it on every change, and ViewWillAppear calls Clear on it each time
 * the screen is about to show. The return key moves focus from email to password to city to state,
 * using fields the source remembers as it builds their cells. FirstResponder holds the last field
 * that began editing, so the keyboard can be put away when the screen leaves.
 */
using System;
using System.Drawing;

using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	[Register ("EditProfileController")]
	public class EditProfileController : BaseController
	{
		private readonly UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel>();
		private TableSource _tableSource;

		public EditProfileController(IntPtr handle) : base (handle)
		{
			Title = "Edit Profile";
		}

		[Outlet]
		private UIBarButtonItem _cancelButton { get; set; }

		[Outlet]
		private UINavigationBar _navBar { get; set; }

		[Outlet]
		private UIBarButtonItem _saveButton { get; set; }

		[Outlet]
		private UITableView _table { get; set; }

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
            View.BackgroundColor = Theme.BackgroundGray;

			// The source is kept in a field so that ViewWillDisappear can reach its
			// FirstResponder.
			_table.Source = _tableSource = new TableSource ();
			_table.BackgroundView = new UIView { BackgroundColor = Theme.BackgroundGray };

			_cancelButton.Clicked += (sender, e) => {
				DismissViewController (true, null);
			};

			// Interaction is turned off during the await, so no second tap or edit runs while
			// UpdateUser is pending. On success the screen is dismissed and left disabled. On
			// failure the error is logged, an alert shows, and interaction is restored so the user
			// can try again.
			_saveButton.Clicked += async (sender, e) => {
				View.UserInteractionEnabled = false;
				try {
					await _userViewModel.UpdateUser();
					DismissViewController (true, null);
				} catch (Exception ex) {
					Logger.Log("Error in UpdateUser", ex);
					new UIAlertView("Oops!", "Something went wrong, try again later.", null, "Ok").Show();
					View.UserInteractionEnabled = true;
				}
			};
            // On iOS 7 the table is inset 10 points on each side and moved up 22 points while
            // growing 22 in height, so its bottom edge stays put; e.g. a frame at (0, 64, 320,
            // 416) becomes (10, 42, 300, 438), both ending at 480.
            if (Helpers.IsiOS7) { 
                var frame=_table.Frame;
                frame.X = 10;
                frame.Y -= 22;
                frame.Width -= 20;
                frame.Height += 22; 
                _table.Frame = frame;
            }
		}

		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);

			// This runs on every appearance, not only the first.
			_userViewModel.Clear ();
		}

		public override void ViewWillDisappear (bool animated)
		{
			base.ViewWillDisappear (animated);

			// Only the last field that began editing is resigned; it is null if no field has been
			// tapped since the source was created.
			if (_tableSource.FirstResponder != null)
				_tableSource.FirstResponder.ResignFirstResponder ();
		}

		/// <summary>
		/// Nulling each outlet after Dispose makes a repeated call skip it.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			if (_navBar != null) {
				_navBar.Dispose ();
				_navBar = null;
			}
			if (_cancelButton != null) {
				_cancelButton.Dispose ();
				_cancelButton = null;
			}
			if (_saveButton != null) {
				_saveButton.Dispose ();
				_saveButton = null;
			}
			if (_table != null) {
				_table.Dispose ();
				_table = null;
			}
		}

		/// <summary>
		/// The sections are, in order: email, password, city and state, photo, cover photo.
		/// </summary>
		private class TableSource : UITableViewSource 
		{
			private const string CellName = "TextFieldCell";
			private const string PhotoCellName = "CreateUserPhotoCell";
            private const string CoverPhotoCellName = "CoverPhotoCell";

			private readonly UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel>();

			/// <summary>
			/// These are set as the password, city and state cells are built. ShouldReturn handlers
			/// use them to move focus, and their null checks cover rows that have not been created
			/// yet.
			/// </summary>
			private UITextField _password;
            private UITextField _city;
            private UITextField _state;

			/// <summary>
			/// This is set by each text cell's EditingDidBegin and is not cleared when editing
			/// ends.
			/// </summary>
			public UITextField FirstResponder { get; private set; }

			public override float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
			{
				// Sections 3 and 4 hold the photo cells at 88 points; every other row is 44.
				return indexPath.Section == 3 || indexPath.Section==4 ? 88 : 44;
			}

			public override int NumberOfSections (UITableView tableView)
			{
				return 5;
			}

			public override int RowsInSection (UITableView tableView, int section)
			{
				// These counts must match the cases in GetCell: only section 2 has two rows (city,
				// then state), and any unknown section gives 0.
				switch (section) {
				case 0: return 1;
				case 1: return 1;
                case 2: return 2;
				case 3: return 1;
                case 4: return 1;
				default: return 0;
				}
			}

			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				switch (indexPath.Section) {
				case 0:
					// The table must return a TextFieldCell for this identifier, because the
					// result is used without a null check; Recycle runs before the reused cell is
					// set up again.
					var emailCell = tableView.DequeueReusableCell (CellName) as TextFieldCell;
					emailCell.Recycle ();
                    emailCell.TextLabel.Text = "Email";
                    emailCell.TextLabel.TextColor = Theme.MediumGray;
                    emailCell.TextLabel.Font = Theme.RegularMediumFont;
					emailCell.BackgroundView = new UIImageView { Image = Theme.RowBottom };
					emailCell.TextField.SecureTextEntry = false;
					emailCell.TextField.KeyboardType = UIKeyboardType.EmailAddress;
					emailCell.TextField.AutocapitalizationType = UITextAutocapitalizationType.None;
					emailCell.TextField.ReturnKeyType = UIReturnKeyType.Next;
					emailCell.TextField.Text = _userViewModel.User.Email;
					emailCell.BackgroundImageView.Image = Theme.RowTop;
					// Records this field so that ViewWillDisappear can resign it.
					emailCell.EditingDidBegin += (sender, e) => FirstResponder = sender as UITextField;
					// Each keystroke copies the field's text into the view model, so Save sends
					// whatever the fields currently hold.
					emailCell.TextChanged += (sender, e) => _userViewModel.Email = emailCell.TextField.Text;
					// Returning false keeps the return key from doing anything else; focus moves
					// to the password field only if that row has already been built.
					emailCell.TextField.ShouldReturn = a => {
						if (_password != null) _password.BecomeFirstResponder ();
						return false;
					};
					return emailCell;
				case 1:
					var passwordCell = tableView.DequeueReusableCell (CellName) as TextFieldCell;
					passwordCell.Recycle ();
					// Unlike the other fields, the password field is not filled from the view
					// model's User.
					_password = passwordCell.TextField;
					passwordCell.TextPercentage = 0.6f;
                    passwordCell.TextLabel.Text = "Password";
                    passwordCell.TextLabel.TextColor = Theme.MediumGray;
                    passwordCell.TextLabel.Font = Theme.RegularMediumFont;
					passwordCell.BackgroundView = new UIImageView { Image = Theme.RowBottom };
					passwordCell.TextField.SecureTextEntry = true;
					passwordCell.TextField.KeyboardType = UIKeyboardType.Default;
					passwordCell.TextField.AutocapitalizationType = UITextAutocapitalizationType.None;
					passwordCell.TextField.ReturnKeyType = UIReturnKeyType.Next;
					passwordCell.BackgroundImageView.Image = Theme.RowTop;
					passwordCell.EditingDidBegin += (sender, e) => FirstResponder = sender as UITextField;					
					passwordCell.TextChanged += (sender, e) => _userViewModel.Password = passwordCell.TextField.Text;
					passwordCell.TextField.ShouldReturn = a => {
						if (_city != null) _city.BecomeFirstResponder ();
						return false;
					};
					return passwordCell;
                case 2:
                    var locationCell = tableView.DequeueReusableCell(CellName) as TextFieldCell;
                    locationCell.Recycle();
                    // Row 0 is city and row 1 is state. State gets the bottom-row background and
                    // Done as its return key, and has no ShouldReturn, so the focus chain ends
                    // there.
                    switch (indexPath.Row)
                    {
                        case 0:
                            _city = locationCell.TextField;
                            locationCell.TextLabel.Text = "City";
                            locationCell.TextLabel.TextColor = Theme.MediumGray;
                            locationCell.TextLabel.Font = Theme.RegularMediumFont;
                            locationCell.TextField.SecureTextEntry = false;
						    locationCell.TextField.KeyboardType = UIKeyboardType.Default;
						    locationCell.TextField.AutocapitalizationType = UITextAutocapitalizationType.None;
						    locationCell.TextField.ReturnKeyType = UIReturnKeyType.Next;
						    locationCell.TextField.Text = _userViewModel.User.City;
						    locationCell.BackgroundImageView.Image = Theme.RowTop;
						    locationCell.EditingDidBegin += (sender, e) => FirstResponder = sender as UITextField;					
						    locationCell.TextChanged += (sender, e) => _userViewModel.City = locationCell.TextField.Text;
						    locationCell.TextField.ShouldReturn = a => {
							    if (_state != null) _state.BecomeFirstResponder ();
							    return false;
						    };
                            break;
                        case 1:
                            _state = locationCell.TextField;
                            locationCell.TextLabel.Text = "State";
                            locationCell.TextLabel.TextColor = Theme.MediumGray;
                            locationCell.TextLabel.Font = Theme.RegularMediumFont;
                            locationCell.BackgroundView = new UIImageView { Image = Theme.RowBottom };
						    locationCell.TextField.SecureTextEntry = false;
						    locationCell.TextField.KeyboardType = UIKeyboardType.Default;
						    locationCell.TextField.AutocapitalizationType = UITextAutocapitalizationType.Words;
						    locationCell.TextField.ReturnKeyType = UIReturnKeyType.Done;
						    locationCell.TextField.Text = _userViewModel.User.State;
						    locationCell.BackgroundImageView.Image = Theme.RowBottom;
						    locationCell.EditingDidBegin += (sender, e) => FirstResponder = sender as UITextField;					
						    locationCell.TextChanged += (sender, e) => _userViewModel.State = locationCell.TextField.Text;
                            break;
                        default:
                            break;
                    }
					return locationCell;
				case 3:
					// Both photo cells are refreshed from User each time their row is shown.
					var photoCell = tableView.DequeueReusableCell (PhotoCellName) as PhotoCell;
					photoCell.Update (_userViewModel.User);
					return photoCell;
                case 4:
                    var coverPhotoCell = tableView.DequeueReusableCell(CoverPhotoCellName) as CoverPhotoCell;
                    coverPhotoCell.Update(_userViewModel.User);
                    return coverPhotoCell;
				// This case cannot be reached with the section count of 5 above.
				default: 
					return null;
				}
			}
		}
	}
}
