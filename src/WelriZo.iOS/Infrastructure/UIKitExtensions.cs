/*
 * UIKit helpers for navigation, notifications, images and view search. NavigateToScreen swaps the
 * window's root controller for one built from the storyboard. The image helpers convert between
 * colors, streams, byte arrays, JPEG bytes and view snapshots.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

using WelriZo.Core;

namespace WelriZo.iOS
{
    public static class UIKitExtensions
    {
        public static void NavigateToScreen<TController>(this UIStoryboard storyboard) where TController : UIViewController
        {
            var window = ServiceContainer.Resolve<UIWindow>();

            // The storyboard identifier must equal the controller's class name, because
            // InstantiateViewController looks it up by typeof(TController).Name.
            window.RootViewController = storyboard.InstantiateViewController<TController>();
            // Applies the curl-up transition to the whole window after the root swap; both blocks
            // are empty.
            UIView.Transition(window, 0.3, UIViewAnimationOptions.TransitionCurlUp, () => { }, () => { });
        }

        public static TController InstantiateViewController<TController>(this UIStoryboard storyboard) where TController : UIViewController
        {
            // The as cast gives null instead of throwing when the identifier exists but its
            // controller is of another type.
            return storyboard.InstantiateViewController(typeof(TController).Name) as TController;
        }

        public static bool IsOnScreen(this UIViewController controller)
        {
            // IsViewLoaded is checked first so that reading View does not force the view to load.
            return controller.IsViewLoaded && controller.View.Window != null;
        }

        public static NSObject ObserveTextChanged(this UITextField textField, Action<NSNotification> callback)
        {
            // Keep the returned observer to remove it later; passing the field limits callbacks to
            // its own changes.
            return NSNotificationCenter.DefaultCenter.AddObserver(UITextField.TextFieldTextDidChangeNotification, callback, textField);
        }

        public static NSObject ObserveTextChanged(this UITextView textView, Action<NSNotification> callback)
        {
            return NSNotificationCenter.DefaultCenter.AddObserver(UITextView.TextDidChangeNotification, callback, textView);
        }

        public static UIImage ToImage(this UIColor color)
        {
            try {
                UIGraphics.BeginImageContext(new SizeF(1, 1));
                using (var context = UIGraphics.GetCurrentContext())
                {
	                context.SetFillColor(color.CGColor);
	                context.FillRect(new Rectangle(0, 0, 1, 1));
	                return UIGraphics.GetImageFromCurrentImageContext();
                }
            }
            finally
            {
                // Ends the context even if drawing throws, so the image context stack stays
                // balanced.
                UIGraphics.EndImageContext();
            }
        }

        public static UIImage ToImage(this Stream stream)
        {
            using (var data = NSData.FromStream(stream))
            {
                return UIImage.LoadFromData(data);
            }
        }

        public static UIImage ToImage(this byte[] bytes)
        {
            using (var data = NSData.FromArray(bytes))
            {
                return UIImage.LoadFromData(data);
            }
        }

        public static byte[] ToBytes(this UIImage image)
        {
            // Encodes as JPEG at quality 0.8, and the bytes are copied into a managed array before
            // the NSData is disposed.
            using (var data = image.AsJPEG(0.8f))
            {
                var bytes = new byte[data.Length];
                Marshal.Copy(data.Bytes, bytes, 0, bytes.Length);
                return bytes;
            }
        }

        public static UIImage ToScreenshot(this UIView view, RectangleF? frame = null)
        {
            // Only the size of frame is used, not its origin.
            var size = frame == null ? view.Frame.Size : frame.Value.Size;

            // A scale of 0 uses the main screen's scale, so Retina snapshots keep full resolution.
            UIGraphics.BeginImageContextWithOptions(size, view.Opaque, 0.0f);
            try
            {
                using(var context = UIGraphics.GetCurrentContext())
                {
                    view.Layer.RenderInContext(context);
                    return UIGraphics.GetImageFromCurrentImageContext();
                }
            }
            finally
            {
                UIGraphics.EndImageContext();
            }
        }

        public static T FindViewOfType<T>(this UIView view) where T : UIView
        {
            // Checks all direct children first, then searches each child's subtree in order.
            // Returns null when nothing matches.
            var result = view.Subviews.OfType<T>().FirstOrDefault();
            if (result != null)
                return result;

            foreach (var subview in view.Subviews)
            {
                result = FindViewOfType<T>(subview);
                if (result != null)
                    return result;
            }

            return null;
        }
    }
}
