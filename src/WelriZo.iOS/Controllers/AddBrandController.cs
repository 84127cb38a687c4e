/*
 * Runs the "Add Brand" screen. Its text fields and three availability toggles write into a shared
 * BrandViewModel as the user edits. ViewWillAppear resets the form each time the screen is shown.
 * OnNext validates and adds the brand, then hands the result to the ProductViewModel before moving
 * to the product screen.
 */
using System;
using System.Drawing;

using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;

using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace WelriZo.iOS
{
	[Register("AddBrandController")]
	public partial class AddBrandController : BaseController
	{
		/// <summary>
		/// Shared view model that every field and toggle on this screen writes into. OnNext reads
		/// it back to validate and create the brand.
		/// </summary>
		private readonly BrandViewModel _brandViewModel = ServiceContainer.Resolve<BrandViewModel>();
		/// <summary>
		/// Receives the newly added brand so the screen reached by the segue can use it.
		/// </summary>
		private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();

		public AddBrandController(IntPtr handle)
			: base(handle, null, false)
		{
			Title = "Add Brand";
		}

		[Outlet]
		private UIButton _availableOnlineButton { get; set; }

		[Outlet]
		private UILabel _availableOnlineLabel { get; set; }

		[Outlet]
		private UIButton _availablePhoneButton { get; set; }

		[Outlet]
		private UILabel _availablePhoneLabel { get; set; }

		[Outlet]
		private UIButton _availableStoresButton { get; set; }

		[Outlet]
		private UILabel _availableStoresLabel { get; set; }

		[Outlet]
		private UIImageView _brandBackground { get; set; }

		[Outlet]
		private UILabel _brandNameLabel { get; set; }

		[Outlet]
		private UITextField _brandNameText { get; set; }

		[Outlet]
		private UIBarButtonItem _nextButton { get; set; }

		[Outlet]
		private UIImageView _OnlineCheckmark { get; set; }

		[Outlet]
		private UIImageView _phoneBackground { get; set; }

		[Outlet]
		private UIImageView _phoneCheckmark { get; set; }

		[Outlet]
		private UILabel _phoneLabel { get; set; }

		[Outlet]
		private UITextField _phoneText { get; set; }

		[Outlet]
		private UIImageView _storesCheckmark { get; set; }

		[Outlet]
		private UIView _view { get; set; }

		[Outlet]
		private UIImageView _websiteBackground { get; set; }

		[Outlet]
		private UILabel _websiteLabel { get; set; }

		[Outlet]
		private UITextField _websiteText { get; set; }

		/// <summary>
		/// Styles the outlets, then wires each control to the brand view model. Outlets are only
		/// set once the view has loaded, so this must run after base.ViewDidLoad.
		/// </summary>
		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			this._brandNameLabel.Font = _availablePhoneLabel.Font = _availableOnlineLabel.Font = _availableStoresLabel.Font = _websiteLabel.Font = _phoneLabel.Font = Theme.BoldMediumFont;
			this._brandNameLabel.TextColor = _availablePhoneLabel.TextColor = _availableOnlineLabel.TextColor = _availableStoresLabel.TextColor = _websiteLabel.TextColor = _phoneLabel.TextColor = Theme.DarkGray;
			_brandNameText.Font = _websiteText.Font = Theme.RegularMediumFont;
			_brandNameText.TextColor = _websiteText.TextColor = Theme.MediumGray;

			_brandBackground.Image = _phoneBackground.Image = _websiteBackground.Image = Theme.RowMiddle;

			_brandNameText.ReturnKeyType = _phoneText.ReturnKeyType = UIReturnKeyType.Next;
			_websiteText.ReturnKeyType = UIReturnKeyType.Done;

			_availableStoresButton.SetBackgroundImage(Theme.RowMiddle, UIControlState.Normal);

			_availableOnlineButton.SetBackgroundImage(Theme.RowMiddle, UIControlState.Normal);

			_availablePhoneButton.SetBackgroundImage(Theme.RowBottom, UIControlState.Normal);

			// Each change to the text is copied into the view model at once, so validation in
			// OnNext always sees the current field contents.
			_brandNameText.ObserveTextChanged(_ => _brandViewModel.BrandName = _brandNameText.Text);
			// The return key moves focus along the chain name, phone, website. Returning false
			// here keeps the text field from doing its own default return handling.
			_brandNameText.ShouldReturn = _ => {
				_phoneText.BecomeFirstResponder();
				return false;
			};

			_phoneText.ObserveTextChanged(_ => _brandViewModel.Phone = _phoneText.Text);
			_phoneText.ShouldReturn = _ => {
				_websiteText.BecomeFirstResponder();
				return false;
			};

			_websiteText.ObserveTextChanged(_ => _brandViewModel.Website = _websiteText.Text);
			// The last field in the chain dismisses the keyboard instead of moving on.
			_websiteText.ShouldReturn = _ => {
				_websiteText.ResignFirstResponder();
				return false;
			};

			/// setup the buttons for the availability
			_availableStoresButton.TouchUpInside += (sender, e) => {
				// XOR flips only this flag and leaves the others as they are. For example,
				// Stores|Online becomes Online after a tap here. The checkmark is flipped too, so
				// the two stay in step only if they started in step.
				_brandViewModel.Availability ^= Availability.Stores;
				_storesCheckmark.Hidden = !_storesCheckmark.Hidden;
			};
			_availableOnlineButton.TouchUpInside += (sender, e) => {
				_brandViewModel.Availability ^= Availability.Online;
				_OnlineCheckmark.Hidden = !_OnlineCheckmark.Hidden;
			};
			_availablePhoneButton.TouchUpInside += (sender, e) => {
				_brandViewModel.Availability ^= Availability.Phone;
				_phoneCheckmark.Hidden = !_phoneCheckmark.Hidden;
			};

			// Moves the container view down 44 points when Helpers.IsiOS7 is true.
			if (Helpers.IsiOS7) {
				var frame = _view.Frame;
				frame.Y = frame.Y + 44f;
				_view.Frame = frame;
			}
		}

		/// <summary>
		/// Resets the form each time the screen appears. The brand name is saved before Clear and
		/// written back, so a name already in the view model is kept. Phone, website and all
		/// checkmarks start empty. Hiding every checkmark matches the XOR toggles only if
		/// Availability has no flags set after Clear.
		/// </summary>
		public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);

			var brandName = _brandViewModel.BrandName ?? String.Empty;
			_brandViewModel.Clear();

			_brandNameText.Text = _brandViewModel.BrandName = brandName;
			_phoneText.Text = _websiteText.Text = String.Empty;
			_storesCheckmark.Hidden = _OnlineCheckmark.Hidden = _phoneCheckmark.Hidden = true;
		}

		/// <summary>
		/// Stops at the first problem. An invalid model shows the view model's Error text in an
		/// alert, and a null result from Add ends quietly without navigating. The brand is stored
		/// on the product view model before the segue so the next screen can read it.
		/// </summary>
		[Action("OnNext:")]
		private async void OnNext(NSObject sender)
		{
			try
			{
				if (!_brandViewModel.IsValid)
				{
					new UIAlertView("Missing Info", _brandViewModel.Error, null, "Ok").Show();
					return;
				}
				var brand = await _brandViewModel.Add();
				if (brand == null)
					return;
				_productViewModel.Brand = brand;
				PerformSegue("SuggestProductScreen", this);
			}
			catch(Exception ex)
			{

			}
		}


		/// <summary>
		/// Disposes each outlet and sets it to null. The null checks make a second call harmless.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (_availableOnlineButton != null) {
				_availableOnlineButton.Dispose();
				_availableOnlineButton = null;
			}
			if (_availableOnlineLabel != null) {
				_availableOnlineLabel.Dispose();
				_availableOnlineLabel = null;
			}
			if (_availablePhoneButton != null) {
				_availablePhoneButton.Dispose();
				_availablePhoneButton = null;
			}
			if (_availablePhoneLabel != null) {
				_availablePhoneLabel.Dispose();
				_availablePhoneLabel = null;
			}
			if (_availableStoresButton != null) {
				_availableStoresButton.Dispose();
				_availableStoresButton = null;
			}
			if (_availableStoresLabel != null) {
				_availableStoresLabel.Dispose();
				_availableStoresLabel = null;
			}
			if (_brandBackground != null) {
				_brandBackground.Dispose();
				_brandBackground = null;
			}
			if (_brandNameLabel != null) {
				_brandNameLabel.Dispose();
				_brandNameLabel = null;
			}
			if (_brandNameText != null) {
				_brandNameText.Dispose();
				_brandNameText = null;
			}
			if (_nextButton != null) {
				_nextButton.Dispose();
				_nextButton = null;
			}
			if (_OnlineCheckmark != null) {
				_OnlineCheckmark.Dispose();
				_OnlineCheckmark = null;
			}
			if (_phoneBackground != null) {
				_phoneBackground.Dispose();
				_phoneBackground = null;
			}
			if (_phoneCheckmark != null) {
				_phoneCheckmark.Dispose();
				_phoneCheckmark = null;
			}
			if (_phoneLabel != null) {
				_phoneLabel.Dispose();
				_phoneLabel = null;
			}
			if (_phoneText != null) {
				_phoneText.Dispose();
				_phoneText = null;
			}
			if (_storesCheckmark != null) {
				_storesCheckmark.Dispose();
				_storesCheckmark = null;
			}
			if (_view != null) {
				_view.Dispose();
				_view = null;
			}
			if (_websiteBackground != null) {
				_websiteBackground.Dispose();
				_websiteBackground = null;
			}
			if (_websiteLabel != null) {
				_websiteLabel.Dispose();
				_websiteLabel = null;
			}
			if (_websiteText != null) {
				_websiteText.Dispose();
				_websiteText = null;
			}
		}
	}
}
