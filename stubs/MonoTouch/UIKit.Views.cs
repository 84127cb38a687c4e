// Stand-in for MonoTouch.UIKit (iOS UIKit), part 2: the responder chain, views, labels, image views, scroll views, the window, bars, the keyboard.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoTouch.CoreAnimation;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	public class UIResponder : NSObject
	{
		public UIResponder() { }
		public UIResponder(IntPtr handle) : base(handle) { }

		/// <summary>The first responder of the app (a text field or text view being edited), or null.</summary>
		internal static UIResponder Current { get; set; }

		public bool IsFirstResponder { get { return Current == this; } }

		public virtual bool CanBecomeFirstResponder { get { return false; } }

		public virtual bool BecomeFirstResponder()
		{
			if (Current == this)
				return true;
			if (!CanBecomeFirstResponder)
				return false;
			if (Current != null && !Current.ResignFirstResponder())
				return false;
			Current = this;
			DidBecomeFirstResponder();
			UIKeyboard.Show();
			return true;
		}

		public virtual bool ResignFirstResponder()
		{
			if (Current != this)
				return true;
			Current = null;
			DidResignFirstResponder();
			UIKeyboard.Hide();
			return true;
		}

		internal virtual void DidBecomeFirstResponder() { }
		internal virtual void DidResignFirstResponder() { }

		public virtual void TouchesEnded(NSSet touches, UIEvent evt) { }
	}

	/// <summary>The on-screen keyboard: shown (its notifications posted) while a text field or view is first responder.</summary>
	public static class UIKeyboard
	{
		public static readonly NSString WillShowNotification = new NSString("UIKeyboardWillShowNotification");
		public static readonly NSString WillHideNotification = new NSString("UIKeyboardWillHideNotification");
		public static readonly NSString FrameEndUserInfoKey = new NSString("UIKeyboardFrameEndUserInfoKey");

		/// <summary>
		/// The frames are fixed whatever the screen or orientation: the shown one starts at y = 568
		/// − 216 = 352 and the hidden one at 568, unlike iOS, which reports the keyboard's actual
		/// end frame.
		/// </summary>
		static readonly RectangleF Shown = new RectangleF(0, 568 - 216, 320, 216);
		static readonly RectangleF Hidden = new RectangleF(0, 568, 320, 216);

		internal static bool Visible { get; set; }

		/// <summary>
		/// Only the will-show notification is posted, at once; UIKit also posts a did-show
		/// notification once the keyboard has appeared.
		/// </summary>
		internal static void Show()
		{
			if (Visible)
				return;
			Visible = true;
			Post(WillShowNotification, Shown);
		}

		internal static void Hide()
		{
			if (!Visible)
				return;
			Visible = false;
			Post(WillHideNotification, Hidden);
		}

		static void Post(string name, RectangleF frame)
		{
			var info = new NSMutableDictionary();
			info.Add(FrameEndUserInfoKey, new NSValue(frame));
			NSNotificationCenter.DefaultCenter.PostNotificationName(name, null, info);
		}

		public static RectangleF FrameEndFromNotification(NSNotification notification)
		{
			var value = notification.UserInfo == null ? null : notification.UserInfo[FrameEndUserInfoKey] as NSValue;
			return value == null ? RectangleF.Empty : value.RectangleFValue;
		}
	}

	public class UIView : UIResponder
	{
		readonly List<UIView> _subviews = new List<UIView>();
		CALayer _layer;

		public UIView() { }
		public UIView(RectangleF frame) { Frame = frame; }
		public UIView(IntPtr handle) : base(handle) { }

		public virtual RectangleF Frame { get; set; }
		public bool Hidden { get; set; }
		public float Alpha { get; set; } = 1f;
		public UIColor BackgroundColor { get; set; }
		public virtual UIColor TintColor { get; set; }
		public bool ClipsToBounds { get; set; }
		public bool Opaque { get; set; } = true;
		public UIViewContentMode ContentMode { get; set; }
		public bool UserInteractionEnabled { get; set; } = true;
		public CALayer Layer { get { return _layer ?? (_layer = new CALayer(this)); } }

		public UIView[] Subviews { get { return _subviews.ToArray(); } }
		public UIView Superview { get; private set; }

		public virtual UIWindow Window { get { return Superview == null ? null : Superview.Window; } }

		public void AddSubview(UIView view) { InsertSubview(view, _subviews.Count); }

		public void InsertSubview(UIView view, int atIndex)
		{
			if (view == null || view == this)
				return;
			view.RemoveFromSuperview();
			_subviews.Insert(Math.Max(0, Math.Min(atIndex, _subviews.Count)), view);
			view.Superview = this;
		}

		public void RemoveFromSuperview()
		{
			if (Superview == null)
				return;
			Superview._subviews.Remove(this);
			Superview = null;
		}

		public void BringSubviewToFront(UIView view)
		{
			if (view != null && _subviews.Remove(view))
				_subviews.Add(view);
		}

		public virtual void LayoutSubviews() { }

		/// <summary>A plain estimate: half the point size per character, 1.2 times it per line.</summary>
		public SizeF StringSize(string text, UIFont font, SizeF constrainedToSize, UILineBreakMode lineBreakMode)
		{
			if (string.IsNullOrEmpty(text))
				return SizeF.Empty;
			var size = font == null ? 17f : font.PointSize;
			var width = text.Length * size * 0.5f;
			var maxWidth = constrainedToSize.Width > 0 ? constrainedToSize.Width : width;
			var lines = (float)Math.Max(1, Math.Ceiling(width / maxWidth));
			return new SizeF(Math.Min(width, maxWidth), Math.Min(lines * size * 1.2f, constrainedToSize.Height > 0 ? constrainedToSize.Height : float.MaxValue));
		}

		public SizeF StringSize(string text, UIFont font, float forWidth, UILineBreakMode breakMode)
		{
			var size = StringSize(text, font, new SizeF(forWidth, 0), breakMode);
			return new SizeF(size.Width, string.IsNullOrEmpty(text) ? 0 : (font == null ? 17f : font.PointSize) * 1.2f);
		}

		/// <summary>No time passes on this screen: the changes and the completion run at once.</summary>
		public static void Animate(double duration, NSAction animation) { Animate(duration, animation, null); }

		public static void Animate(double duration, NSAction animation, NSAction completion)
		{
			if (animation != null) animation();
			if (completion != null) completion();
		}

		/// <summary>
		/// The view and the options are ignored and the block and completion run at once through
		/// Animate, unlike UIKit, which animates a transition of that view and calls the completion
		/// when it ends.
		/// </summary>
		public static void Transition(UIView withView, double duration, UIViewAnimationOptions options, NSAction animation, NSAction completion)
		{
			Animate(duration, animation, completion);
		}
	}

	public class UILabel : UIView
	{
		string _text;

		public UILabel() { }
		public UILabel(RectangleF frame) : base(frame) { }
		public UILabel(IntPtr handle) : base(handle) { }

		public string Text { get { return _text; } set { _text = value; _attributedText = null; } }
		NSAttributedString _attributedText;
		public NSAttributedString AttributedText
		{
			get { return _attributedText; }
			set { _text = value == null ? null : value.Value; _attributedText = value; }
		}
		public UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
		public UIColor TextColor { get; set; }
		public UIColor HighlightedTextColor { get; set; }
		public UIColor ShadowColor { get; set; }
		public SizeF ShadowOffset { get; set; }
		public UITextAlignment TextAlignment { get; set; }
		public UILineBreakMode LineBreakMode { get; set; }
		public int Lines { get; set; } = 1;
		public bool Highlighted { get; set; }
	}

	public class UIImageView : UIView
	{
		public UIImageView() { }
		public UIImageView(RectangleF frame) : base(frame) { }
		public UIImageView(UIImage image) { Image = image; }
		public UIImageView(IntPtr handle) : base(handle) { }

		public UIImage Image { get; set; }
	}

	public class UIScrollView : UIView
	{
		PointF _contentOffset;

		public UIScrollView() { }
		public UIScrollView(RectangleF frame) : base(frame) { }
		public UIScrollView(IntPtr handle) : base(handle) { }

		public SizeF ContentSize { get; set; }
		public bool PagingEnabled { get; set; }

		/// <summary>Setting it scrolls: Scrolled fires, as iOS's scrollViewDidScroll does.</summary>
		public PointF ContentOffset
		{
			get { return _contentOffset; }
			set
			{
				_contentOffset = value;
				var handler = Scrolled;
				if (handler != null) handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The animated flag is ignored: the offset jumps at once and Scrolled fires one time,
		/// unlike UIKit, which animates the move when asked to.
		/// </summary>
		public void SetContentOffset(PointF contentOffset, bool animated) { ContentOffset = contentOffset; }

		public event EventHandler Scrolled;
	}

	public class UIActivityIndicatorView : UIView
	{
		public UIActivityIndicatorView() { }
		public UIActivityIndicatorView(RectangleF frame) : base(frame) { }
		public UIActivityIndicatorView(IntPtr handle) : base(handle) { }

		public static UIActivityIndicatorView Appearance { get; } = new UIActivityIndicatorView();

		public UIColor Color { get; set; }
	}

	/// <summary>The window: its root controller's view is its subview; presented controllers' views lie above it.</summary>
	public class UIWindow : UIView
	{
		UIViewController _root;

		public UIWindow() : this(UIScreen.MainScreen.Bounds) { }
		public UIWindow(RectangleF frame) : base(frame) { }

		public override UIWindow Window { get { return this; } }

		internal bool Visible { get; private set; }

		/// <summary>Replaces the root controller; on a visible window the old one disappears and the new one appears.</summary>
		public UIViewController RootViewController
		{
			get { return _root; }
			set
			{
				var old = _root;
				if (old == value)
					return;
				if (!Visible)
				{
					// Shown (its view loaded, ViewDidLoad) when the window is made visible, as in iOS.
					if (old != null && old.IsViewLoaded)
						old.View.RemoveFromSuperview();
					_root = value;
					return;
				}
				if (old != null)
					old.SendWillDisappear(false);
				_root = value;
				if (value != null)
					value.SendWillAppear(false);
				var still = value != null && _root == value; // not replaced again while appearing
				if (old != null && old.IsViewLoaded)
					old.View.RemoveFromSuperview();
				if (still)
					InsertSubview(value.View, 0);
				if (old != null)
					old.SendDidDisappear(false);
			}
		}

		public void MakeKeyAndVisible()
		{
			UIApplication.SharedApplication.KeyWindow = this;
			if (Visible)
				return;
			Visible = true;
			var root = _root;
			if (root == null)
				return;
			root.SendWillAppear(false);
			if (_root != root)
				return;
			InsertSubview(root.View, 0);
		}
	}

	public class UIToolbar : UIView
	{
		public UIToolbar() { }
		public UIToolbar(RectangleF frame) : base(frame) { }
		public UIToolbar(IntPtr handle) : base(handle) { }

		public UIBarButtonItem[] Items { get; set; }
	}

	public class UINavigationBar : UIView
	{
		public UINavigationBar() { }
		public UINavigationBar(IntPtr handle) : base(handle) { }

		public static UINavigationBar Appearance { get; } = new UINavigationBar();

		/// <summary>
		/// Both setters keep nothing, so no background image or title attributes can be read back
		/// or take effect, unlike UIKit, which stores them for the bar.
		/// </summary>
		public void SetBackgroundImage(UIImage backgroundImage, UIBarMetrics barMetrics) { }
		public void SetTitleTextAttributes(UITextAttributes attributes) { }
	}

	public class UINavigationItem : NSObject
	{
		public UINavigationItem() { }
		public UINavigationItem(IntPtr handle) : base(handle) { }

		public string Title { get; set; }
		public UIView TitleView { get; set; }
		public UIBarButtonItem LeftBarButtonItem { get; set; }
		public UIBarButtonItem RightBarButtonItem { get; set; }
	}

	/// <summary>A search bar holds its text field (as in iOS); its UISearchDisplayController, if any, is told of typing.</summary>
	public class UISearchBar : UIView
	{
		public UISearchBar() { AddSubview(new UITextField()); AddSubview(CancelButton()); }
		public UISearchBar(RectangleF frame) : base(frame) { AddSubview(new UITextField()); AddSubview(CancelButton()); }
		public UISearchBar(IntPtr handle) : base(handle) { AddSubview(new UITextField()); AddSubview(CancelButton()); }

		/// <summary>The bar's Cancel button, a UIButton subview as in iOS (PATH/1): a tap cancels the search.</summary>
		UIButton CancelButton()
		{
			var button = new UIButton();
			button.SetTitle("Cancel", UIControlState.Normal);
			button.TouchUpInside += (sender, e) => SimulateCancel();
			return button;
		}

		public string Text { get; set; }
		public string Placeholder { get; set; }
		public UIImage BackgroundImage { get; set; }

		/// <summary>The display controller made with this bar.</summary>
		internal UISearchDisplayController DisplayController { get; set; }
		internal UITextField TextField { get { return Subviews.OfType<UITextField>().First(); } }

		public event EventHandler CancelButtonClicked;

		/// <summary>The user taps the bar's Cancel button.</summary>
		internal void SimulateCancel()
		{
			var handler = CancelButtonClicked;
			if (handler != null) handler(this, EventArgs.Empty);
			else if (DisplayController != null) DisplayController.Active = false;
		}
	}
}
