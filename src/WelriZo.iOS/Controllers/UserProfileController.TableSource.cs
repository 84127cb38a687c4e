/*
 * Handles taps on brand and product entries in the profile's activity table. Each handler loads
 * the item into its view model, then performs the segue to that item's screen. Any failure is
 * logged and shown as an alert, including the exception thrown for a null BrandId or ProductId.
 */
using System;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
	public partial class UserProfileController
	{
		public partial class TableSource
		{
			async void OnBrandSelected (UserActivity activity)
			{
				try {
					await _brandViewModel.LoadBrand (activity.BrandId.Value);
					// The segue runs only after the load has finished without an exception.
					_controller.PerformSegue ("BrandScreen", _controller);
				} catch (Exception ex) {
					Logger.Log ("Error Loading Brand", ex);
					new UIAlertView (string.Empty, "Oops, something went wrong!", null, "Ok", null).Show ();
				}
			}

			async void OnProductSelected (UserActivity activity)
			{
				try {
					await _productViewModel.LoadProduct (activity.ProductId.Value);
					_controller.PerformSegue ("ProductScreen", _controller);
				} catch (Exception ex) {
					Logger.Log ("Error Loading Product", ex);
					new UIAlertView (string.Empty, "Oops, something went wrong!", null, "Ok", null).Show ();
				}
			}
		}
	}
}
