using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace WelriZo.iOS
{
	partial class UserProfileController
	{
		[Outlet]
		UIImageView _badgeBottle { get; set; }

		[Outlet]
		UIImageView _badgeLocation { get; set; }

		[Outlet]
		UIImageView _badgePro { get; set; }

		[Outlet]
		UIImageView _badgeStar { get; set; }

		[Outlet]
		UIImageView _coverPhoto { get; set; }

		[Outlet]
		UILabel _descriptionLabel { get; set; }

		[Outlet]
		UIButton _earnBadgesButton { get; set; }

		[Outlet]
		UIButton _editDescriptionButton { get; set; }

		[Outlet]
		UITextView _editDescriptionTextView { get; set; }

		[Outlet]
		UILabel _locationLabel { get; set; }

		[Outlet]
		UILabel _nameLabel { get; set; }

		[Outlet]
		UIImageView _photo { get; set; }

		[Outlet]
		UITableView _tableView { get; set; }

		[Outlet]
		UIImageView _textViewBackground { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (_tableView != null) {
				_tableView.Dispose ();
				_tableView = null;
			}

			if (_badgeBottle != null) {
				_badgeBottle.Dispose ();
				_badgeBottle = null;
			}

			if (_badgeLocation != null) {
				_badgeLocation.Dispose ();
				_badgeLocation = null;
			}

			if (_badgePro != null) {
				_badgePro.Dispose ();
				_badgePro = null;
			}

			if (_badgeStar != null) {
				_badgeStar.Dispose ();
				_badgeStar = null;
			}

			if (_coverPhoto != null) {
				_coverPhoto.Dispose ();
				_coverPhoto = null;
			}

			if (_descriptionLabel != null) {
				_descriptionLabel.Dispose ();
				_descriptionLabel = null;
			}

			if (_earnBadgesButton != null) {
				_earnBadgesButton.Dispose ();
				_earnBadgesButton = null;
			}

			if (_editDescriptionButton != null) {
				_editDescriptionButton.Dispose ();
				_editDescriptionButton = null;
			}

			if (_editDescriptionTextView != null) {
				_editDescriptionTextView.Dispose ();
				_editDescriptionTextView = null;
			}

			if (_locationLabel != null) {
				_locationLabel.Dispose ();
				_locationLabel = null;
			}

			if (_nameLabel != null) {
				_nameLabel.Dispose ();
				_nameLabel = null;
			}

			if (_photo != null) {
				_photo.Dispose ();
				_photo = null;
			}

			if (_textViewBackground != null) {
				_textViewBackground.Dispose ();
				_textViewBackground = null;
			}
		}
	}
}
