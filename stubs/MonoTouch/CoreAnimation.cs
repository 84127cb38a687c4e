// Stand-in for MonoTouch.CoreAnimation (iOS Core Animation): a view's layer; rendering hands on the view's image.
using System.Linq;
using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace MonoTouch.CoreAnimation
{
	public class CALayer : NSObject
	{
		readonly UIView _view;
		internal CALayer(UIView view) { _view = view; }

		public float CornerRadius { get; set; }

		/// <summary>Renders the view: the context gets the bytes of the first image shown in it (depth first).</summary>
		public void RenderInContext(CGContext ctx)
		{
			var image = FirstImage(_view);
			if (ctx != null && image != null)
				ctx.Drawn = image.Bytes;
		}

		static UIImage FirstImage(UIView view)
		{
			var imageView = view as UIImageView;
			if (imageView != null && imageView.Image != null)
				return imageView.Image;
			return view.Subviews.Select(FirstImage).FirstOrDefault(i => i != null);
		}
	}
}
