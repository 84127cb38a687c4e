/*
 * Lets the signed-in user report an incorrect brand or product listing. `ViewWillAppear` picks the
 * mode from `IsBrand`, so `IsBrand` must be set before the screen is shown. It clears any earlier
 * message, shows placeholder text and copies the current brand or product id into the shared
 * `FlagViewModel`. Edits in the text view go into `FlagViewModel.Message`. The flag button awaits
 * `FlagBrand` or `FlagProduct`, then closes the screen on success or shows an alert on failure.
 */
using System;
using System.Drawing;

using MonoTouch.Foundation;
using MonoTouch.UIKit;

using WelriZo.Core;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	[Register("FlagController")]
	public class FlagController : BaseController
	{
		/// <summary>
		/// Shared view models come from the container. The flag view model receives the id and
		/// message; the other three supply the current user, product and brand.
		/// </summary>
		readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel>();
		readonly FlagViewModel _flagViewModel = ServiceContainer.Resolve<FlagViewModel>();
		readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();
		readonly BrandViewModel _brandViewModel = ServiceContainer.Resolve<BrandViewModel>();
		readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();

		bool _isBrand;

		public FlagController(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Read both in `ViewWillAppear` and when the flag button is tapped, so it controls the
		/// title, the placeholder text and which flag call is made.
		/// </summary>
		public bool IsBrand
		{
			get { return _isBrand; }
			set { _isBrand = value; }
		}

		[Outlet]
		UIBarButtonItem _cancelBarButton { get; set; }

		[Outlet]
		UIButton _flagButton { get; set; }

		[Outlet]
		UIImageView _issueBackgroundImage { get; set; }

		[Outlet]
		UITextView _issueTextView { get; set; }

		[Outlet]
		UINavigationItem _navBar { get; set; }

		[Outlet]
		UILabel _titleLabel { get; set; }

		[Outlet]
		UIImageView _userImage { get; set; }
		
		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			_titleLabel.Font = Theme.BoldLargeFont;
			_issueTextView.Font = Theme.RegularMediumFont;
			_issueBackgroundImage.Image = Theme.RowBottom;
			_issueTextView.TextColor = _titleLabel.TextColor = Theme.LightGray;

			_userImage.ClipsToBounds = true;
			// Rounds the avatar's corners. The result is a full circle only when the view is 80
			// points wide and tall.
			_userImage.Layer.CornerRadius = 40f;
			_userImage.ContentMode = UIViewContentMode.ScaleAspectFill;

			_flagButton.SetBackgroundImage(Theme.RedButton, UIControlState.Normal);
			_issueTextView.ObserveTextChanged(delegate
			{
				_flagViewModel.Message = _issueTextView.Text;
			});

			// Clears the placeholder on first edit by matching the exact strings set in
			// `ViewWillAppear`, so these strings must stay identical to those. Any other text is
			// kept as it is.
			_issueTextView.ShouldBeginEditing = delegate(UITextView t)
			{
				if (t.Text == "What was incorrect in the product listing?" || t.Text == "What was incorrect in the brand listing?")
				{
					t.Text = string.Empty;
				}
				return true;
			};

			// Adds a keyboard accessory bar whose Done button dismisses the keyboard. The flexible
			// space pushes Done to the right edge.
			var toolbar = new UIToolbar(new RectangleF(0f, 0f, UIScreen.MainScreen.Bounds.Width, 44f))
			{              
				TintColor = Theme.BackgroundGray
			};

			var done = new UIBarButtonItem("Done", UIBarButtonItemStyle.Plain, delegate(object sender, EventArgs e)
			{
				_issueTextView.ResignFirstResponder();
			});

			done.SetTitleTextAttributes(new UITextAttributes
			{
				TextColor = Theme.DarkGray,
				TextShadowColor = UIColor.Clear,
				Font = Theme.BoldMediumFont
			}, UIControlState.Normal);

			toolbar.Items = new[]{
				new UIBarButtonItem(UIBarButtonSystemItem.FlexibleSpace),
				done
			};

			_issueTextView.InputAccessoryView = toolbar;
			
			_flagButton.TouchUpInside += async delegate
			{
				// Blocks all input while the request is awaited, so a second tap cannot submit the
				// same flag twice.
				View.UserInteractionEnabled = _flagButton.Enabled = false;
				try
				{
					if (IsBrand)
						await _flagViewModel.FlagBrand();
					else
						await _flagViewModel.FlagProduct();
					DismissViewController(true, null);
				}
				catch (Exception e)
				{
					Logger.Log("Error with FlagProduct", e);
					var alert = new UIAlertView("Oops!", "Something went wrong, try again later.", null, "Ok");
					alert.Show();
				}
				// Runs after both success and failure, so the controls come back even when an
				// alert is shown.
				View.UserInteractionEnabled = _flagButton.Enabled = true;
			};

			_cancelBarButton.Clicked += delegate
			{
				DismissViewController(true, null);
			};
		}

		public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);

			// Clears the previous message so that reopening the screen does not reuse old text.
			_flagViewModel.Message = null;
			if (IsBrand)
			{
				_navBar.Title = "Flag Brand";
				_flagButton.SetTitle("Flag Brand", UIControlState.Normal);
				_issueTextView.Text = "What was incorrect in the brand listing?";
				// Requires `BrandViewModel.Brand` to be set; the product branch likewise needs
				// `ProductViewModel.Product`.
				_flagViewModel.BrandId = _brandViewModel.Brand.Id;
			}
			else
			{
				_navBar.Title = "Flag Product";
				_flagButton.SetTitle("Flag Product", UIControlState.Normal);
				_issueTextView.Text = "What was incorrect in the product listing?";
				_flagViewModel.ProductId = _productViewModel.Product.Id;
			}

			if (!string.IsNullOrEmpty(_loginViewModel.User.ThumbnailUrl))
			{
				// `LoadImage` may return a cached image right away or deliver it later through the
				// callback; either way it ends up in `_userImage`.
				var img = _cache.LoadImage(_loginViewModel.User.ThumbnailUrl, i => _userImage.Image = i);
				if (img != null)
				{
					_userImage.Image = img;
				}
			}
		}

		/// <summary>
		/// Disposes and nulls each outlet. The null checks make a repeated call harmless.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (_navBar != null)
			{
				_navBar.Dispose();
				_navBar = null;
			}

			if (_cancelBarButton != null)
			{
				_cancelBarButton.Dispose();
				_cancelBarButton = null;
			}

			if (_flagButton != null)
			{
				_flagButton.Dispose();
				_flagButton = null;
			}

			if (_issueBackgroundImage != null)
			{
				_issueBackgroundImage.Dispose();
				_issueBackgroundImage = null;
			}

			if (_issueTextView != null)
			{
				_issueTextView.Dispose();
				_issueTextView = null;
			}

			if (_titleLabel != null)
			{
				_titleLabel.Dispose();
				_titleLabel = null;
			}

			if (_userImage != null)
			{
				_userImage.Dispose();
				_userImage = null;
			}
		}
	}
}
