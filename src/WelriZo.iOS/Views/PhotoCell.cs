/*
 * A table cell that shows a user's rounded profile photo and lets them replace it. Tapping the
 * button offers camera or photo library, or goes straight to the library when no camera is
 * available. The chosen photo is shrunk to a thumbnail on a background task and its bytes are
 * stored as the user view model's profile photo. The thumbnail is then shown in the cell. Update
 * shows an existing photo from the image cache.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using Xamarin.Media;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	[Register ("PhotoCell")]
	public class PhotoCell : UITableViewCell
	{
		const int ThumbnailSize = 166;

		UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel> ();
		ImageCache _cache = ServiceContainer.Resolve<ImageCache> ();
		MediaPicker _picker = new MediaPicker ();

		public PhotoCell (IntPtr handle) : base (handle)
		{
		}

		[Outlet]
		UIButton _button { get; set; }

		[Outlet]
		UILabel _message { get; set; }

		[Outlet]
		UIImageView _photo { get; set; }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			BackgroundView = new UIView { BackgroundColor = UIColor.Clear };

			// Sometimes ScalesToFit doesn't work, and there doesn't seem to be any obvious reason
			// http://stackoverflow.com/questions/9411290/avcapturephotopreviewlayer-scales-image-instead-of-cropping-what-am-i-missin
			_photo.ClipsToBounds = true;
			_photo.Layer.CornerRadius = 40f;
			_photo.ContentMode = UIViewContentMode.ScaleAspectFill;

			_button.Font = Theme.BoldMediumFont;
			_button.SetTitleColor (Theme.LightGray, UIControlState.Normal);
			// The message label is highlighted while the button is held and cleared on release,
			// whether inside or outside the button.
			_button.TouchDown += (sender, e) => {
				_message.Highlighted = true;
			};

			_button.TouchUpInside += (sender, e) => {
				_message.Highlighted = false;

				if (!_picker.IsCameraAvailable) {
					PickPhoto ();
					return;
				}

				var sheet = new UIActionSheet ("Choose Photo From:", null, "Cancel", null, "Camera", "Photos");
				sheet.Dismissed += OnDismissed;
				sheet.ShowFrom (Frame, Superview, true);
			};

			_button.TouchUpOutside += (sender, e) => {
				_message.Highlighted = false;
			};

			_message.HighlightedTextColor = UIColor.White;
			_message.Font = Theme.BoldSmallFont;
			_message.TextColor = Theme.MediumGray;
		}

		public void Update (User user)
		{
			if (!string.IsNullOrEmpty (user.ThumbnailUrl)) {
				// A non-null image returned by the cache is shown at once, and the callback also
				// sets the photo whenever the cache invokes it. An empty URL leaves the current
				// photo as it is.
				var image = _cache.LoadImage (user.ThumbnailUrl, i => {
					_photo.Image = i;
				});
				if (image != null) {
					_photo.Image = image;
				}
			}
		}

		void OnDismissed (object sender, UIButtonEventArgs e)
		{
			// Index 0 takes a new photo and index 1 picks an existing one. Any other index changes
			// nothing.
			switch (e.ButtonIndex) {
			case 0:
				TakePhoto ();
				break;
			case 1:
				PickPhoto ();
				break;
			}
		}

		async void TakePhoto ()
		{
			try {
				// Any exception, including one from the picker, is only written to the console,
				// and the photo stays unchanged.
				var photo = await _picker.TakePhotoAsync (new StoreCameraMediaOptions ());
				_photo.Image = await ToImage (photo);
			} catch (Exception ex) {
				Console.WriteLine ("Error in TakePhoto: " + ex);
			}
		}

		async void PickPhoto ()
		{
			try {
				var photo = await _picker.PickPhotoAsync ();
				_photo.Image = await ToImage (photo);
			} catch (Exception ex) {
				Console.WriteLine ("Error in PickPhoto: " + ex);
			}
		}

		Task<UIImage> ToImage (MediaFile photo)
		{
			return Task.Factory.StartNew (() => {
				using (photo)
				using (Stream stream = photo.GetStream ())
				using (UIImage image = stream.ToImage ()) {
					// The ratio brings the shorter side to ThumbnailSize and keeps the aspect
					// ratio. For example, a 1000 by 500 image gives 166 / 500 = 0.332, which
					// yields a 332 by 166 thumbnail.
					var ratio = 1f;
					if (image.Size.Width > image.Size.Height) {
						ratio = ThumbnailSize / image.Size.Height;
					} else {
						ratio = ThumbnailSize / image.Size.Width;
					}

					var thumbnail = image.Scale (new SizeF (image.Size.Width * ratio, image.Size.Height * ratio));
					_userViewModel.ProfilePhoto = thumbnail.ToBytes ();
					return thumbnail;
				}
			});
		}

		void ReleaseDesignerOutlets ()
		{
			if (_button != null) {
				_button.Dispose ();
				_button = null;
			}

			if (_message != null) {
				_message.Dispose ();
				_message = null;
			}

			if (_photo != null) {
				_photo.Dispose ();
				_photo = null;
			}
		}
	}
}
