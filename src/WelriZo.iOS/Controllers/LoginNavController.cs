/*
 * Navigation controller for the login flow that registers itself in ServiceContainer when created,
 * locks the interface to portrait and hides the status bar.
 */
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using System;
using WelriZo.Core;

namespace WelriZo.iOS {
    [Register("LoginNavController")]
    public class LoginNavController : UINavigationController
    {
        public LoginNavController(IntPtr handle) : base(handle)
        {
            ServiceContainer.Register<LoginNavController>(this);
        }

        public override bool ShouldAutorotate ()
        {
            return true;
        }

        public override UIInterfaceOrientationMask GetSupportedInterfaceOrientations ()
        {
            return UIInterfaceOrientationMask.Portrait;
        }

        public override bool PrefersStatusBarHidden ()
        {
            return true;
        }

        /// <summary>
        /// Returning null makes UIKit use this controller's own PrefersStatusBarHidden rather than
        /// a child's, so the status bar stays hidden whatever screen is pushed.
        /// </summary>
        public override UIViewController ChildViewControllerForStatusBarHidden ()
        {
            return null;
        }

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
