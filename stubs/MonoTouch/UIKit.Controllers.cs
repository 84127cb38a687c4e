// Stand-in for MonoTouch.UIKit (iOS UIKit), part 6: view controllers, navigation controllers, modal presentation and the appearance cycle.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	/// <summary>
	/// A view controller. Its View loads on first use (LoadView: the storyboard's scene, else a screen-sized view; then ViewDidLoad).
	/// Containers put the view of the child they show into their own view, so "on screen" is View.Window != null.
	/// Appearance (ViewWillAppear … ViewDidDisappear) is sent by the window, containers and presentation, to the
	/// controller and then to the children it shows (AppearanceChildren).
	/// </summary>
	public class UIViewController : UIResponder
	{
		UIView _view;
		UINavigationItem _navigationItem;
		string _title;

		public UIViewController() { FromStoryboard(); }
		public UIViewController(IntPtr handle) : base(handle) { FromStoryboard(); }
		public UIViewController(string nibName, NSBundle bundle) { FromStoryboard(); }

		/// <summary>Takes the storyboard and scene being instantiated (only the first controller constructed takes them).</summary>
		void FromStoryboard()
		{
			Storyboard = UIStoryboard.Instantiating;
			StoryboardIdentifier = UIStoryboard.InstantiatingIdentifier;
			UIStoryboard.Instantiated();
		}

		/// <summary>The storyboard that instantiated it (seen from its constructor on).</summary>
		public UIStoryboard Storyboard { get; internal set; }
		/// <summary>The storyboard identifier of its scene.</summary>
		internal string StoryboardIdentifier { get; set; }

		public UIView View
		{
			get
			{
				if (_view == null)
				{
					LoadView();
					if (_view == null)
						_view = new UIView(UIScreen.MainScreen.Bounds);
					ViewDidLoad();
				}
				return _view;
			}
			set { _view = value; }
		}

		public bool IsViewLoaded { get { return _view != null; } }

		/// <summary>Sets View: the storyboard's scene (its view and outlets), else nothing (a plain view follows).</summary>
		public virtual void LoadView()
		{
			if (Storyboard != null)
				Storyboard.LoadView(this);
		}

		public virtual void ViewDidLoad() { }
		public virtual void ViewWillAppear(bool animated) { }
		public virtual void ViewWillDisappear(bool animated) { }
		public virtual void ViewDidDisappear(bool animated) { }
		public virtual UIInterfaceOrientationMask GetSupportedInterfaceOrientations() { return UIInterfaceOrientationMask.Portrait; }
		public virtual bool ShouldAutorotate() { return true; }
		public virtual bool PrefersStatusBarHidden() { return false; }
		public virtual UIViewController ChildViewControllerForStatusBarHidden() { return null; }

		public string Title
		{
			get { return _title; }
			set { _title = value; NavigationItem.Title = value; }
		}

		public UINavigationItem NavigationItem { get { return _navigationItem ?? (_navigationItem = new UINavigationItem()); } }

		/// <summary>Set by the storyboard (or a UISearchDisplayController made for this controller).</summary>
		public UISearchDisplayController SearchDisplayController { get; internal set; }

		public UIViewController ParentViewController { get; internal set; }

		public UINavigationController NavigationController
		{
			get
			{
				for (var parent = ParentViewController; parent != null; parent = parent.ParentViewController)
					if (parent is UINavigationController)
						return (UINavigationController)parent;
				return null;
			}
		}

		// ---- The appearance cycle ----

		/// <summary>The children shown with it, that appear and disappear with it.</summary>
		internal virtual IEnumerable<UIViewController> AppearanceChildren { get { return Enumerable.Empty<UIViewController>(); } }

		/// <summary>The child the user sees in front (a navigation controller's top, an open flyout's menu), or null.</summary>
		internal virtual UIViewController FrontChild { get { return null; } }

		internal virtual void SendWillAppear(bool animated)
		{
			var view = View;
			ViewWillAppear(animated);
			foreach (var child in AppearanceChildren.ToArray())
				child.SendWillAppear(animated);
		}

		internal void SendWillDisappear(bool animated)
		{
			ViewWillDisappear(animated);
			foreach (var child in AppearanceChildren.ToArray())
				child.SendWillDisappear(animated);
		}

		internal void SendDidDisappear(bool animated)
		{
			ViewDidDisappear(animated);
			foreach (var child in AppearanceChildren.ToArray())
				child.SendDidDisappear(animated);
		}

		internal bool OnScreen { get { return IsViewLoaded && View.Window != null; } }

		// ---- Modal presentation ----

		public UIViewController PresentedViewController { get; private set; }
		public UIViewController PresentingViewController { get; private set; }

		UIViewController RootAncestor
		{
			get
			{
				var root = this;
				while (root.ParentViewController != null)
					root = root.ParentViewController;
				return root;
			}
		}

		/// <summary>
		/// Presents full screen, from the outermost container (as iOS does): that one disappears, the presented one
		/// appears above it in the window. A controller that already presents one presents nothing (iOS only warns).
		/// </summary>
		public void PresentViewController(UIViewController viewControllerToPresent, bool animated, NSAction completionHandler)
		{
			var host = RootAncestor;
			if (host.PresentedViewController != null || viewControllerToPresent == null || viewControllerToPresent.PresentingViewController != null)
			{
				Console.Error.WriteLine("Warning: Attempt to present " + viewControllerToPresent + " on " + host + " which is already presenting");
				return;
			}
			var window = host.OnScreen ? host.View.Window : null;
			host.PresentedViewController = viewControllerToPresent;
			viewControllerToPresent.PresentingViewController = host;
			if (window != null)
			{
				host.SendWillDisappear(animated);
				viewControllerToPresent.SendWillAppear(animated);
				window.AddSubview(viewControllerToPresent.View);
				host.SendDidDisappear(animated);
			}
			if (completionHandler != null)
				completionHandler();
		}

		/// <summary>Dismisses what this controller presents, else (called on the presented one) itself.</summary>
		public void DismissViewController(bool animated, NSAction completionHandler)
		{
			var host = RootAncestor;
			var presented = host.PresentedViewController;
			if (presented == null && host.PresentingViewController != null)
			{
				presented = host;
				host = host.PresentingViewController;
			}
			if (presented != null)
			{
				if (presented.PresentedViewController != null)
					presented.DismissViewController(animated, null);
				var onScreen = presented.OnScreen;
				if (onScreen)
				{
					presented.SendWillDisappear(animated);
					host.SendWillAppear(animated);
				}
				host.PresentedViewController = null;
				presented.PresentingViewController = null;
				if (presented.IsViewLoaded)
					presented.View.RemoveFromSuperview();
				if (onScreen)
					presented.SendDidDisappear(animated);
			}
			if (completionHandler != null)
				completionHandler();
		}

		// ---- Segues ----

		/// <summary>Performs the storyboard's segue (push, or modal presentation). An unknown identifier throws, as in iOS.</summary>
		public virtual void PerformSegue(string identifier, NSObject sender)
		{
			var segue = Storyboard == null ? null : Storyboard.CreateSegue(this, identifier);
			if (segue == null)
				throw new InvalidOperationException("Receiver (" + GetType().Name + ") has no segue with identifier '" + identifier + "'");
			segue.Perform();
		}

		public override string ToString() { return GetType().Name; }
	}

	public class UINavigationControllerDelegate : NSObject
	{
		public virtual void WillShowViewController(UINavigationController navigationController, UIViewController viewController, bool animated) { }
	}

	/// <summary>A stack of controllers; the top one's view is shown inside the navigation controller's view.</summary>
	public class UINavigationController : UIViewController
	{
		List<UIViewController> _stack = new List<UIViewController>();

		public UINavigationController() { }
		public UINavigationController(IntPtr handle) : base(handle) { }
		public UINavigationController(UIViewController rootViewController) { SetViewControllers(new[] { rootViewController }, false); }

		public UINavigationControllerDelegate Delegate { get; set; }
		public bool NavigationBarHidden { get; set; }

		public UIViewController[] ViewControllers
		{
			get { return _stack.ToArray(); }
			set { SetViewControllers(value, false); }
		}

		public UIViewController TopViewController { get { return _stack.LastOrDefault(); } }

		public void PushViewController(UIViewController viewController, bool animated)
		{
			Show(_stack.Concat(new[] { viewController }).ToList(), animated);
		}

		public UIViewController PopViewControllerAnimated(bool animated)
		{
			if (_stack.Count < 2)
				return null;
			var top = TopViewController;
			Show(_stack.Take(_stack.Count - 1).ToList(), animated);
			return top;
		}

		public UIViewController[] PopToViewController(UIViewController viewController, bool animated)
		{
			var index = _stack.IndexOf(viewController);
			if (index < 0)
				return null;
			var popped = _stack.Skip(index + 1).ToArray();
			Show(_stack.Take(index + 1).ToList(), animated);
			return popped;
		}

		public void SetViewControllers(UIViewController[] controllers, bool animated)
		{
			Show((controllers ?? new UIViewController[0]).Where(c => c != null).Distinct().ToList(), animated);
		}

		void Show(List<UIViewController> stack, bool animated)
		{
			var oldTop = TopViewController;
			var newTop = stack.LastOrDefault();
			foreach (var gone in _stack.Except(stack))
				if (gone.ParentViewController == this)
					gone.ParentViewController = null;
			foreach (var added in stack.Except(_stack))
			{
				if (added.ParentViewController is UINavigationController && added.ParentViewController != this)
					((UINavigationController)added.ParentViewController)._stack.Remove(added);
				added.ParentViewController = this;
			}
			_stack = stack;
			if (oldTop == newTop)
				return;
			var onScreen = OnScreen;
			if (onScreen)
			{
				if (oldTop != null) oldTop.SendWillDisappear(animated);
				if (Delegate != null && newTop != null) Delegate.WillShowViewController(this, newTop, animated);
				if (newTop != null) newTop.SendWillAppear(animated);
				if (TopViewController != newTop)
					return; // changed again while appearing
			}
			if (oldTop != null && oldTop.IsViewLoaded && IsViewLoaded && oldTop.View.Superview == View)
				oldTop.View.RemoveFromSuperview();
			if (onScreen)
			{
				AttachTop();
				if (oldTop != null) oldTop.SendDidDisappear(animated);
			}
		}

		/// <summary>Puts the top controller's view into this view (below anything else added to it).</summary>
		internal void AttachTop()
		{
			var top = TopViewController;
			if (top != null && top.View.Superview != View)
				View.InsertSubview(top.View, 0);
		}

		internal override IEnumerable<UIViewController> AppearanceChildren
		{
			get { return TopViewController == null ? Enumerable.Empty<UIViewController>() : new[] { TopViewController }; }
		}

		internal override UIViewController FrontChild { get { return TopViewController; } }

		internal override void SendWillAppear(bool animated)
		{
			var view = View;
			if (Delegate != null && TopViewController != null)
				Delegate.WillShowViewController(this, TopViewController, animated);
			base.SendWillAppear(animated);
			AttachTop();
		}
	}
}
