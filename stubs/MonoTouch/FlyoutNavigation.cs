// Stand-in for the FlyoutNavigation component (a controller with a slide-out menu): a menu (table in a navigation controller) beside a child controller.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoTouch.UIKit;

namespace FlyoutNavigation
{
	/// <summary>
	/// Shows ChildController; ShowMenu opens the menu (NavigationTableView, inside TableViewController inside the menu's
	/// NavigationController), HideMenu closes it. While open, the menu is the controller in front.
	/// </summary>
	public class FlyoutNavigationController : UIViewController
	{
		UIViewController _child;

		public FlyoutNavigationController() { Setup(); }
		public FlyoutNavigationController(IntPtr handle) : base(handle) { Setup(); }

		void Setup()
		{
			TableViewController = new UITableViewController(UITableViewStyle.Plain);
			NavigationController = new UINavigationController(TableViewController);
			NavigationController.ParentViewController = this;
		}

		public UITableViewController TableViewController { get; private set; }
		/// <summary>The menu's navigation controller.</summary>
		public new UINavigationController NavigationController { get; private set; }
		public UITableView NavigationTableView { get { return TableViewController.TableView; } }
		public bool IsOpen { get; private set; }

		public UIViewController ChildController
		{
			get { return _child; }
			set
			{
				var old = _child;
				if (old == value)
					return;
				var onScreen = OnScreen;
				if (onScreen && old != null) old.SendWillDisappear(false);
				if (old != null)
				{
					old.ParentViewController = null;
					if (old.IsViewLoaded) old.View.RemoveFromSuperview();
				}
				_child = value;
				if (value != null)
				{
					value.ParentViewController = this;
					if (onScreen) value.SendWillAppear(false);
					if (IsViewLoaded && _child == value) View.AddSubview(value.View);
				}
				if (onScreen && old != null) old.SendDidDisappear(false);
			}
		}

		public override void LoadView()
		{
			base.LoadView();
			if (!IsViewLoaded)
				View = new UIView(UIScreen.MainScreen.Bounds);
			View.AddSubview(NavigationController.View);
			NavigationController.AttachTop();
			if (_child != null)
				View.AddSubview(_child.View);
		}

		public virtual void ShowMenu() { IsOpen = true; }
		public virtual void HideMenu() { IsOpen = false; }

		internal override IEnumerable<UIViewController> AppearanceChildren
		{
			get { return _child == null ? Enumerable.Empty<UIViewController>() : new[] { _child }; }
		}

		internal override UIViewController FrontChild { get { return IsOpen ? NavigationController : _child; } }
	}
}
