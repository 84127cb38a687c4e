// Stand-in for MonoTouch.Social (iOS social composer): keeps the post it would make; the simulator posts or cancels it.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace MonoTouch.Social
{
	public enum SLServiceKind { Facebook, Twitter, SinaWeibo, TencentWeibo }
	public enum SLComposeViewControllerResult { Cancelled, Done }
	public delegate void SLComposeViewControllerCompletionHandler(SLComposeViewControllerResult result);

	public class SLComposeViewController : UIViewController, IComposer
	{
		SLComposeViewController(SLServiceKind serviceKind) { ServiceKind = serviceKind; }

		public static SLComposeViewController FromService(SLServiceKind serviceKind) { return new SLComposeViewController(serviceKind); }

		internal SLServiceKind ServiceKind { get; private set; }
		internal string InitialText { get; private set; }
		internal readonly List<UIImage> Images = new List<UIImage>();

		/// <summary>
		/// The text is always accepted in this stub, unlike iOS, which returns false when the text
		/// can't be set, such as once the composer is shown.
		/// </summary>
		public bool SetInitialText(string text) { InitialText = text; return true; }
		public bool AddImage(UIImage image) { if (image != null) Images.Add(image); return image != null; }

		public SLComposeViewControllerCompletionHandler CompletionHandler { get; set; }

		string[] IComposer.Lines
		{
			get
			{
				return new[] { ServiceKind + " post: " + InitialText }
					.Concat(Images.Select(i => "Image: " + i.Size.Width + "x" + i.Size.Height + " (" + i.Bytes.Length + " bytes)")).ToArray();
			}
		}

		/// <summary>The user posts or cancels: CompletionHandler, then the composer dismisses itself (as in iOS 7).</summary>
		void IComposer.SimulateFinish(bool send)
		{
			var handler = CompletionHandler;
			if (handler != null)
				handler(send ? SLComposeViewControllerResult.Done : SLComposeViewControllerResult.Cancelled);
			if (PresentingViewController != null)
				DismissViewController(true, null);
		}
	}
}
