/*
 * Shows a modal screen with three quality texts (best, good, avoid), each with a label, background
 * image and button. ViewDidLoad applies theme styling once and makes the close button dismiss the
 * screen. ViewWillAppear blanks everything, asks the shared ProductViewModel to load the texts,
 * then fills in and reveals each entry whose text came back. A failed load is logged and shown as
 * an alert, leaving the blanked state.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	[Register("AboutQualityController")]
	public partial class AboutQualityController : BaseController
	{
		private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();

		public AboutQualityController(IntPtr handle) : base(handle, null, false)
		{
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			_bestBackground.Image = _avoidBackground.Image = _goodBackground.Image = Theme.RowBottom;
			_bestLabel.Font = _avoidLabel.Font = _goodLabel.Font = Theme.RegularSmallFont;
			_bestLabel.TextColor = _avoidLabel.TextColor = _goodLabel.TextColor = Theme.LightGray;

			_closeButton.Clicked += (sender, e) =>
			{
				DismissViewController(true, null);
			};
		}

		public async override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);

			// Reset on every appearance so text from an earlier showing never lingers, and each
			// button stays hidden unless its text loads.
			_bestLabel.Text = _goodLabel.Text = _avoidLabel.Text = string.Empty;

			_bestButton.Hidden = _goodButton.Hidden = _avoidButton.Hidden = true;

			try
			{
				// Load and display quality text.
				await _productViewModel.LoadQualityText();
				if (_productViewModel.BestQualityText != null)
				{
					_bestLabel.Text = _productViewModel.BestQualityText.Value;
					_bestButton.Hidden = false;
				}
				if (_productViewModel.GoodQualityText != null)
				{
					_goodLabel.Text = _productViewModel.GoodQualityText.Value;
					_goodButton.Hidden = false;
				}
				if (_productViewModel.AvoidQualityText != null)
				{
					_avoidLabel.Text = _productViewModel.AvoidQualityText.Value;
					_avoidButton.Hidden = false;
				}
			}
			catch(Exception ex)
			{
				Logger.Log("Error with LoadQualityText", ex);
				new UIAlertView("Oops!", "Something went wrong, try again later.", null, "Ok").Show();
			}
		}
	}
}
