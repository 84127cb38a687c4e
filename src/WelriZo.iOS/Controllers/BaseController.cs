/*
 * Base view controller that holds a view model and listens to the keyboard only while its view is
 * on screen. ViewWillAppear resolves the view model and subscribes to both, and ViewWillDisappear
 * undoes both. Subclasses react by overriding the two empty hooks.
 */
using System;

using MonoTouch.Foundation;
using MonoTouch.UIKit;

using WelriZo.Core;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	public class BaseController : UIViewController
	{
		readonly Type _viewModelType;
		readonly bool _observeKeyboard;
		ViewModelBase _viewModel;
		NSObject _keyboardShown, _keyboardHidden;

		public BaseController (IntPtr handle) : this (handle, null, false)
		{
		}

		public BaseController (IntPtr handle, Type viewModelType, bool observeKeyboard) : base (handle)
		{
			_viewModelType = viewModelType;
			_observeKeyboard = observeKeyboard;
		}

		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);

			if (_viewModelType != null) {
				// The type is only known at run time, so ServiceContainer.Resolve<T> is called by
				// reflection and resolved again on each appearance. GetMethod throws if more than
				// one public method is named Resolve.
				_viewModel = (ViewModelBase)typeof(ServiceContainer).GetMethod ("Resolve").MakeGenericMethod (_viewModelType).Invoke (null, null);
				_viewModel.IsBusyChanged += OnIsBusyChanged;
			}

			if (_observeKeyboard) {
				_keyboardShown = NSNotificationCenter.DefaultCenter.AddObserver (UIKeyboard.WillShowNotification, n => OnKeyboardChanged (true, UIKeyboard.FrameEndFromNotification (n).Height));
				_keyboardHidden = NSNotificationCenter.DefaultCenter.AddObserver (UIKeyboard.WillHideNotification, n => OnKeyboardChanged (false, 0));
			}
		}

		public override void ViewWillDisappear (bool animated)
		{
			base.ViewWillDisappear (animated);

			if (_viewModel != null) {
				_viewModel.IsBusyChanged -= OnIsBusyChanged;
				_viewModel = null;
			}

			if (_keyboardShown != null) {
				NSNotificationCenter.DefaultCenter.RemoveObserver (_keyboardShown);
				// Both tokens are set and cleared together, so checking one is enough.
				NSNotificationCenter.DefaultCenter.RemoveObserver (_keyboardHidden);
				_keyboardShown = _keyboardHidden = null;
			}
		}

		protected virtual void OnIsBusyChanged (object sender, EventArgs e)
		{
		}

		protected virtual void OnKeyboardChanged (bool visible, float height)
		{
		}
	}
}
