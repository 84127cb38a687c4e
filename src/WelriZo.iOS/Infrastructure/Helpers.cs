/*
 * Device and OS checks, each computed on first access through Lazy and then cached for the rest of
 * the process.
 */
using System;
using MonoTouch.UIKit;

namespace WelriZo.iOS
{
    public static class Helpers
    {
		static Lazy<bool> _isIPad = new Lazy<bool>(() =>
            UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad);
		public static bool IsIPad
        {
			get { return _isIPad.Value; }
		}

		/// <summary>
		/// A scale of 2.0 marks a Retina screen, and this check and IsIPhone4 split such devices by
		/// the IsIPad result.
		/// </summary>
		static Lazy<bool> _isIPad3 = new Lazy<bool>(() =>
            IsIPad && UIScreen.MainScreen.Scale == 2.0f);
		public static bool IsIPad3
        {
			get { return _isIPad3.Value; }
		}

		static Lazy<bool> _isIPhone4 = new Lazy<bool>(() =>
            !IsIPad && UIScreen.MainScreen.Scale == 2.0f);
		public static bool IsIPhone4 
        {
			get { return _isIPhone4.Value; }
		}

        /// <summary>
        /// CheckSystemVersion(7, 0) is true for 7.0 and any later version, so IsiOS7 holds wherever
        /// IsiOS71 does.
        /// </summary>
        static Lazy<bool> _isiOS7 = new Lazy<bool>(() =>
            UIDevice.CurrentDevice.CheckSystemVersion(7, 0));
        public static bool IsiOS7
        {
            get { return _isiOS7.Value; }
        }

        static Lazy<bool> _isiOS71 = new Lazy<bool>(() =>
            UIDevice.CurrentDevice.CheckSystemVersion(7, 1));
        public static bool IsiOS71
        {
            get { return _isiOS71.Value; }
        }

        /// <summary>
        /// Compares the height in points: a non-iPad with a Bounds height of 568 gives true, and
        /// one of 480 gives false.
        /// </summary>
        static Lazy<bool> _isIPhone5 = new Lazy<bool>(() =>
            !IsIPad && UIScreen.MainScreen.Bounds.Size.Height == 568);
        public static bool IsIPhone5
        {
            get { return _isIPhone5.Value; }
        }
    }
}
