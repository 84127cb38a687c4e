/*
 * Shows a review screen for the product held in a shared product view model, styled from the theme
 * and filled with its photo, brand and name. Tapping the finish button shows a pop-up with a
 * spinner and awaits the view model's AddProduct. On success the pop-up then shows its title,
 * message and okay button, and okay replaces the navigation stack with a fresh home screen. On
 * failure the error is logged, an alert is shown and the pop-up is hidden again.
 */
using System;
using System.Drawing;
using System.Linq;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	using WelriZo.Core.Data;

	[Register("ReviewProductController")]
	public class ReviewProductController 
		: UIViewController
	{
		#region Fields

		/// <summary>
		/// Resolved once, when the controller is created; every later read of Photo, Brand and Name
		/// and the AddProduct call use this same instance.
		/// </summary>
		private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>(); // Product view model

		#endregion
		#region Outlets

		[Outlet]
		private UIImageView _backgroundImage { get; set; }

		[Outlet]
		private UILabel _brandLabel { get; set; }

		[Outlet]
		private UIBarButtonItem _finishButton { get; set; }

		[Outlet]
		private UIActivityIndicatorView _indicator { get; set; }

		[Outlet]
		private UILabel _messageLabel { get; set; }

		[Outlet]
		private UIButton _okayButton { get; set; }

		[Outlet]
		private UIView _popUp { get; set; }

		[Outlet]
		private UIImageView _popUpBackground { get; set; }

		[Outlet]
		private UIImageView _productImage { get; set; }

		[Outlet]
		private UILabel _productLabel { get; set; }

		[Outlet]
		private UILabel _titleLabel { get; set; }

		[Outlet]
		private UIView _view { get; set; }

		#endregion
		#region Constructors
		/// <summary>
		/// Constructs a new instance of the <see cref="ReviewProductController"/> class from an unmanaged handle
		/// </summary>
		/// <param name="handle">
		/// The unmanaged object pointer.
		/// </param>
		public ReviewProductController(IntPtr handle)
			: base(handle)
		{
		}
		#endregion
		#region UIViewController
		/// <summary>
		/// Invoked after the controller's view is loaded into memory
		/// </summary>
		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			// Move background up and adjust for iOS7 if needed
			_popUp.Hidden = true;
			// Before iOS 7 the content view is moved up 44 points, so a frame at Y=100 ends at
			// Y=56.
			if (!Helpers.IsiOS7)
			{
				var rect = _view.Frame;
				rect.Y -= 44;
				_view.Frame = rect;
			}

			// The chained assignment gives the page background and the pop-up background the same
			// theme image.
			_backgroundImage.Image = _popUpBackground.Image = Theme.RowBottom;

			// Setup product image
			if (_productViewModel.Photo != null)
			{
				// Aspect fill scales the photo to cover the whole view and may overflow it;
				// ClipsToBounds crops that overflow and makes the corner radius show.
				_productImage.Image = _productViewModel.Photo.ToImage();
				_productImage.ContentMode = UIViewContentMode.ScaleAspectFill;
				_productImage.Layer.CornerRadius = 5;
				_productImage.ClipsToBounds = true;
			}

			// Update header
			_brandLabel.Font = _productLabel.Font = Theme.RegularMediumFont;
			_messageLabel.Font = Theme.NewsSmallFont;
			_titleLabel.Font = Theme.BoldMediumFont;
			_brandLabel.TextColor = _messageLabel.TextColor = Theme.LightGray;
			_productLabel.TextColor = _titleLabel.TextColor = Theme.DarkGray;
			// Brand must be set on the view model before the view loads, since its Name is read
			// with no null check.
			_brandLabel.Text = _productViewModel.Brand.Name;
			_productLabel.Text = _productViewModel.Name;

			// Style the okay button
			_okayButton.SetBackgroundImage(Theme.GrayButton, UIControlState.Normal);
			_okayButton.TouchUpInside += (sender, e) =>
			{
				// Go back to home controller
				var navigationController = ServiceContainer.Resolve<MainNavController>();
				// Passing a one-item array drops every earlier screen, so back navigation cannot
				// return to this page.
				navigationController.SetViewControllers(new UIViewController[] { Storyboard.InstantiateViewController<HomeController>() }, true);
			};

			// Process adding the product
			_finishButton.Clicked += async (sender, e) =>
			{
				// Show loading state
				_popUp.Hidden = false;
				_titleLabel.Hidden = _okayButton.Hidden = _messageLabel.Hidden = true;
				// Setting Hidden to false shows the spinner, and turning off touch stops a second
				// tap from starting another add while the first is awaited.
				_indicator.Hidden = View.UserInteractionEnabled = false;

				// Try to add product
				try
				{
					await _productViewModel.AddProduct();
				}
				catch (Exception ex)
				{
					// The exception is logged and the user only sees a generic alert.
					Logger.Log("Error in AddProduct", ex);
					new UIAlertView("Oops!", "Something went wrong, try again later.", null, "Ok").Show();

					// Show regular state and hide the pop up
					_indicator.Hidden = View.UserInteractionEnabled = true;
					// Hiding the pop-up returns the screen to its normal look, and the user can
					// tap finish again.
					_popUp.Hidden = true;
				}

				// Show regular state
				_titleLabel.Hidden = _okayButton.Hidden = _messageLabel.Hidden = false;
				_indicator.Hidden = true;
				View.UserInteractionEnabled = true;
			};
		}
		#endregion
		#region Designer

		/// <summary>
		/// Each of the twelve outlets is disposed and set to null; the null checks make a second
		/// call do nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (_backgroundImage != null)
			{
				_backgroundImage.Dispose();
				_backgroundImage = null;
			}

			if (_brandLabel != null)
			{
				_brandLabel.Dispose();
				_brandLabel = null;
			}

			if (_finishButton != null)
			{
				_finishButton.Dispose();
				_finishButton = null;
			}

			if (_indicator != null)
			{
				_indicator.Dispose();
				_indicator = null;
			}

			if (_productImage != null)
			{
				_productImage.Dispose();
				_productImage = null;
			}

			if (_productLabel != null)
			{
				_productLabel.Dispose();
				_productLabel = null;
			}

			if (_view != null)
			{
				_view.Dispose();
				_view = null;
			}

			if (_popUp != null)
			{
				_popUp.Dispose();
				_popUp = null;
			}

			if (_popUpBackground != null)
			{
				_popUpBackground.Dispose();
				_popUpBackground = null;
			}

			if (_messageLabel != null)
			{
				_messageLabel.Dispose();
				_messageLabel = null;
			}

			if (_titleLabel != null)
			{
				_titleLabel.Dispose();
				_titleLabel = null;
			}

			if (_okayButton != null)
			{
				_okayButton.Dispose();
				_okayButton = null;
			}
		}
		#endregion
	}
}
