/*
 * A table cell whose button lets the user set a cover photo: a tap offers Camera or Photos, or
 * goes straight to the photo library when no camera is available. ToImage crops the chosen photo
 * to 640×280 inside a task and stores it as bytes in UserViewModel.CoverPhoto. SetButtonImage then
 * crops it again to the 300×89 button size. Update shows an existing cover from ImageCache,
 * passing SetButtonImage to LoadImage as a callback. The message label turns white once an image
 * is set and is medium gray otherwise.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using Xamarin.Media;

namespace WelriZo.iOS
{
	[Register ("CoverPhotoCell")]
	public class CoverPhotoCell : UITableViewCell
	{
		private static readonly SizeF CoverPhotoSize = new SizeF(640f,280f);
        private static readonly SizeF ButtonSize = new SizeF (300, 89);

		private UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel> ();
		private ImageCache _cache = ServiceContainer.Resolve<ImageCache> ();
		private MediaPicker _picker = new MediaPicker();

		public CoverPhotoCell (IntPtr handle) : base (handle)
		{
		}

		[Outlet]
		private UIButton _button { get; set; }

		[Outlet]
		private UILabel _message { get; set; }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			BackgroundView = new UIView { BackgroundColor = UIColor.Clear };
			_button.Font = Theme.BoldMediumFont;
			_button.SetTitleColor (Theme.LightGray, UIControlState.Normal);
			// TouchDown highlights the label and both TouchUp handlers clear it, so the white
			// highlight only lasts while the button is pressed.
			_button.TouchDown += (sender, e) => {
				_message.Highlighted = true;
			};
			_button.TouchUpInside += (sender, e) => {
				_message.Highlighted = false;
				if(!_picker.IsCameraAvailable) {
                    PickPhoto ();
				} else {
				    // OnDismissed treats index 0 as Camera and index 1 as Photos, matching the
				    // order of the titles given here.
				    var albumSheet = new UIActionSheet ("Choose Photo From:", null, "Cancel", null, new[] { "Camera", "Photos" });
                    albumSheet.Dismissed += OnDismissed;
				    albumSheet.ShowFrom(this.Frame, this.Superview, true);
                }
			};
			_button.TouchUpOutside += (sender, e) => {
				_message.Highlighted = false;
			};
			_message.HighlightedTextColor = UIColor.White;
		    _message.Font = Theme.BoldMediumFont;
		}

        public void Update(User user)
        {
            if (!string.IsNullOrEmpty (user.CoverPhotoUrl)) {
                // A cached image is shown at once and turns the label white; otherwise the label
                // is left gray.
                var image = _cache.LoadImage (user.CoverPhotoUrl, SetButtonImage);
                if (image != null) {
                    SetButtonImage (image);
                    _message.TextColor = UIColor.White;
                } else {
                    _message.TextColor= Theme.MediumGray;
                }
            } else {
                _message.TextColor= Theme.MediumGray;
            }
        }

        private void OnDismissed(object sender, UIButtonEventArgs e) {
            switch (e.ButtonIndex) {
            case 0: // Camera
                        TakePhoto();
                break;
            case 1: // Photos
				    PickPhoto();
                break;
            default:
                break;
            }
        }

		/// <summary>
		/// Because this is async void, exceptions are caught here and written to the console, and
		/// the button and label are left unchanged.
		/// </summary>
		private async void TakePhoto() {
			try {
				var photo = await _picker.TakePhotoAsync(new StoreCameraMediaOptions());
                SetButtonImage(await ToImage(photo));
                _message.TextColor = UIColor.White;
			} catch (Exception ex) {
				Console.WriteLine ("Error in TakePhoto: " + ex);
			}
		}

		private async void PickPhoto() {
			try {
				var photo = await _picker.PickPhotoAsync();
                SetButtonImage( await ToImage(photo));
                _message.TextColor = UIColor.White;
			} catch (Exception ex) {
				Console.WriteLine ("Error in PickPhoto: " + ex);
			}
		}

        private void SetButtonImage(UIImage image) 
        {
            _button.SetBackgroundImage(Crop(image,ButtonSize), UIControlState.Normal);
        }


        /// <summary>
        /// Scales by the larger ratio so the image fills the destination, then centres it so the
        /// overflow is cut evenly from both sides; e.g. a 1000×1000 photo into 300×89 uses ratio
        /// 0.3 and draws 300×300 at y −105.5, keeping the middle strip.
        /// </summary>
        private UIImage Crop(UIImage image, SizeF destinationSize)
        {
            var sourceSize = image.Size;
            var widthRatio = destinationSize.Width / sourceSize.Width;
            var heightRatio = destinationSize.Height / sourceSize.Height;
            var ratio = Math.Max(widthRatio, heightRatio);
            
            var width = ratio * sourceSize.Width;
            var height = ratio * sourceSize.Height;
            
            UIGraphics.BeginImageContext(destinationSize);
            image.Draw(new RectangleF((destinationSize.Width - width)/2,(destinationSize.Height - height)/2, width, height));
            var croppedImage = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();
            return croppedImage;
        }

		/// <summary>
		/// Runs in a task from Task.Factory.StartNew. The MediaFile, its stream and the full-size
		/// image are all disposed once the 640×280 crop is made. The cropped image is returned for
		/// the button, and its bytes go to CoverPhoto.
		/// </summary>
		private Task<UIImage> ToImage(MediaFile photo) {
			return Task.Factory.StartNew (() => {
				using (photo)
				using (var stream = photo.GetStream ()) {
					using (var original = stream.ToImage ()) {
                        var scaled = Crop(original, CoverPhotoSize);
                        _userViewModel.CoverPhoto = scaled.ToBytes ();
						return scaled;
					}
				}
			});
		}

		/// <summary>
		/// Nulling each outlet after Dispose makes a repeated call skip it.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			if (_button != null) {
				_button.Dispose ();
				_button = null;
			}
			if (_message != null) {
				_message.Dispose ();
				_message = null;
			}
		}
	}
}
