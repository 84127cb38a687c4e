/*
 * Shows a button that lets the user supply a product photo from the camera or the photo library,
 * then displays that photo as the button's background. A tap goes straight to the library when no
 * camera is available; otherwise an action sheet appears and OnDismissed routes the choice. The
 * chosen file is cropped on a background task to a cover size, and its bytes go into the product
 * view model. That cropped image is then cropped again to the button size for display.
 */
using System;
using System.IO;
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
    public partial class SuggestProductCell : UITableViewCell
    {
        /// <summary>
        /// Size of the image stored as the product photo; ButtonSize is the size drawn on the
        /// button.
        /// </summary>
        private static readonly SizeF CoverPhotoSize = new SizeF(640f, 280f);
        private static readonly SizeF ButtonSize = new SizeF(300f, 89f);
        private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();
        private readonly MediaPicker _picker = new MediaPicker();

        public SuggestProductCell(IntPtr handle)
            : base(handle)
        {

        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            BackgroundView = new UIView {BackgroundColor = UIColor.Clear};

            _button.Font = Theme.BoldLargeFont;
            _button.SetTitleColor(Theme.DarkGray, UIControlState.Normal);
            _button.TouchUpInside += (sender, e) =>
                {
                    // With no camera there is nothing to choose between, so the library opens
                    // directly.
                    if (!_picker.IsCameraAvailable)
                    {
                        PickPhoto();
                    }
                    else
                    {
                        var action = new UIActionSheet("Choose Photo From:",
                            null,
                            "Cancel",
                            null,
                            "Camera",
                            "Photos"
                        );
                        action.Dismissed += OnDismissed;
                        action.ShowFrom(Frame, Superview, true);
                    }
                };

            _message.Font = Theme.RegularMediumFont;
            _message.TextColor = Theme.LightGray;
        }

        private void OnDismissed(object sender, UIButtonEventArgs e)
        {
            // Indexes 0 and 1 are treated as Camera and Photos; any other index does nothing.
            switch (e.ButtonIndex)
            {
                case 0:
                    TakePhoto();
                    break;
                case 1:
                    PickPhoto();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Errors in this async void method cannot reach a caller. Any failure while taking,
        /// reading or cropping the photo is written to the console, and the button keeps its
        /// previous image.
        /// </summary>
        private async void TakePhoto()
        {
            try
            {
                MediaFile photo = await _picker.TakePhotoAsync(new StoreCameraMediaOptions());
                UIImage image = await ToImage(photo);
                SetButtonImage(image);
                _message.TextColor = UIColor.White;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in TakePhoto: " + ex);
            }
        }

        private async void PickPhoto()
        {
            try
            {
                MediaFile photo = await _picker.PickPhotoAsync();
                UIImage image = await ToImage(photo);
                SetButtonImage(image);
                _message.TextColor = UIColor.White;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in PickPhoto: " + ex);
            }
        }

        private void SetButtonImage(UIImage image)
        {
            _button.SetBackgroundImage(Crop(image, ButtonSize), UIControlState.Normal);
        }

        /// <summary>
        /// Aspect-fill crop: the image is scaled to cover the whole target, centred, and its
        /// overflow falls outside the context. A 1000x500 image into 300x89 gives scale max(0.3,
        /// 0.178) = 0.3, so it is drawn at 300x150 from y = -30.5, trimming 30.5 points from the
        /// top and bottom.
        /// </summary>
        private UIImage Crop(UIImage image, SizeF destinationSize)
        {
            SizeF sourceSize = image.Size;
            var scale = Math.Max(destinationSize.Width / sourceSize.Width, destinationSize.Height / sourceSize.Height);
            var scaledWidth = scale * sourceSize.Width;
            var scaledHeight = scale * sourceSize.Height;

            UIGraphics.BeginImageContext(destinationSize);
            image.Draw(new RectangleF((destinationSize.Width - scaledWidth) / 2, (destinationSize.Height - scaledHeight) / 2, scaledWidth, scaledHeight));
            UIImage result = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();

            return result;
        }

        private Task<UIImage> ToImage(MediaFile photo)
        {
            // Runs on a thread-pool task. The media file, its stream and the decoded image are
            // disposed here, while the cropped image is returned to the caller.
            return Task.Factory.StartNew(() =>
            {

                using (photo)
                using (Stream photoImage = photo.GetStream ())
                using (UIImage image = photoImage.ToImage ())
                {
                    UIImage cropped = Crop(image, CoverPhotoSize);
                    // Side effect: the cover-sized image is stored as bytes in the view model,
                    // while only the smaller button copy is shown.
                    _productViewModel.Photo = cropped.ToBytes ();

                    return cropped;
                }
            });
        }
    }
}
