/*
 * First step of suggesting a new product. It shows a grouped table with a product-name field, a
 * brand row and an add-photo cell, and Next segues to the review screen. The table source is
 * created in `ViewDidLoad`; it clears `ProductViewModel.Name` and `Photo` and then writes name
 * edits back into `Name`. The brand row shows `ProductViewModel.Brand`. Tapping it returns to the
 * `SelectBrandController` already on the navigation stack, but only when `FromHomeScreen` was true
 * at creation.
 */
using System;
using System.Linq;

using MonoTouch.Foundation;
using MonoTouch.UIKit;

using WelriZo.Core;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	[Register("SuggestProductController")]
	public class SuggestProductController : BaseController
	{
		class TableSource : UITableViewSource
		{
			const string ProductCellName = "ProductCell";
			const string BrandCellName = "BrandCell";
			const string AddPhotoCellName = "AddPhotoCell";
			readonly SuggestProductController _controller;
			readonly TextFieldCell _productCell;
			/// <summary>
			/// Read once in the constructor, so later changes to `FromHomeScreen` do not affect
			/// this table.
			/// </summary>
			bool _canBeSelected;
			readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();

			public TableSource(SuggestProductController controller)
			{
				_controller = controller;

				_canBeSelected = _productViewModel.FromHomeScreen;
				// Clears any earlier suggestion so that a new one starts empty.
				_productViewModel.Name = null;
				_productViewModel.Photo = null;
				// Dequeued once and held, so the typed name survives cell reuse. Requires a
				// storyboard prototype with this identifier whose type is `TextFieldCell`.
				_productCell = _controller._tableView.DequeueReusableCell(ProductCellName) as TextFieldCell;
				_productCell.BackgroundView = new UIImageView { Image = Theme.RowTop };
				_productCell.TextLabel.Text = "Product";
				_productCell.TextLabel.Font = Theme.BoldMediumFont;
				_productCell.TextLabel.TextColor = Theme.DarkGray;
				_productCell.TextChanged += delegate
				{
					_productViewModel.Name = _productCell.TextField.Text;
				};
			}

			public override int NumberOfSections(UITableView tableView)
			{
				return 2;
			}

			/// <summary>
			/// Section 0 holds the name row (0) and the brand row (1); section 1 holds only the
			/// photo row.
			/// </summary>
			public override int RowsInSection(UITableView tableView, int section)
			{
				switch (section)
				{
					case 0:
						return 2;
					case 1:
						return 1;
					default:
						return 0;
				}
			}

			public override float GetHeightForRow(UITableView tableView, NSIndexPath indexPath)
			{
				switch (indexPath.Section)
				{
					case 0:
						return 44f;
					case 1:
						// The photo row is twice the standard 44-point height.
						return 88f;
					default:
						return 44f;
				}
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
			{
				switch (indexPath.Section)
				{
					case 0:
						if (indexPath.Row == 0)
						{
							return _productCell;
						}
						if (indexPath.Row == 1)
						{
							var cell = tableView.DequeueReusableCell(BrandCellName);

							cell.BackgroundView = new UIImageView { Image = Theme.RowBottom };
							// Shows an empty detail text until a brand is chosen.
							cell.DetailTextLabel.Text = _productViewModel.Brand == null ? string.Empty : _productViewModel.Brand.Name;
							cell.TextLabel.Text = "Brand";

							cell.DetailTextLabel.Font = cell.TextLabel.Font = Theme.BoldMediumFont;
							cell.DetailTextLabel.TextColor = Theme.LightGray;
							cell.TextLabel.TextColor = Theme.DarkGray;
							cell.TextLabel.BackgroundColor = cell.DetailTextLabel.BackgroundColor = UIColor.Clear;
							return cell;
						}

						// `RowsInSection` gives section 0 only rows 0 and 1, so this is reached
						// only if the row counts change.
						throw new Exception("Should not get here!");
					case 1:
						return tableView.DequeueReusableCell(AddPhotoCellName) as SuggestProductCell;
					default:
						throw new Exception("Should not get here!");
				}
			}

			public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
			{
				// Only the row is checked, but section 1 has only row 0, so only the brand row
				// matches. `First()` requires a `SelectBrandController` in the navigation stack.
				if (indexPath.Row == 1 && _canBeSelected)
				{
					var controller = _controller.NavigationController.ViewControllers.OfType<SelectBrandController>().First();
					_controller.NavigationController.PopToViewController(controller, true);
				}

				tableView.DeselectRow(indexPath, true);
			}
		}

		public SuggestProductController(IntPtr handle) : base(handle)
		{
			Title = "Suggest Product";
		}

		[Outlet]
		UIBarButtonItem _nextButton { get; set; }

		[Outlet]
		UITableView _tableView { get; set; }

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			View.BackgroundColor = Theme.BackgroundGray;

			// Creating the source here resets the product name and photo each time the view loads.
			_tableView.Source = new TableSource(this);
			_tableView.BackgroundView = new UIView { BackgroundColor = Theme.BackgroundGray };

			_nextButton.SetBackgroundImage(Theme.NavbarButton, UIControlState.Normal, UIBarMetrics.Default);

			_nextButton.Clicked += delegate
			{
				PerformSegue("ReviewProductScreen", this);
			};

			// Shifts the table up 22 points and grows it by 22 so the bottom edge stays put, and
			// insets it 10 points on each side. For example, a frame of (0, 64, 320, 416) becomes
			// (10, 42, 300, 438).
			if (Helpers.IsiOS7)
			{
				var r = _tableView.Frame;
				r.X = 10f;
				r.Y -= 22f;
				r.Width -= 20f;
				r.Height += 22f;
				_tableView.Frame = r;
			}
		}

		/// <summary>
		/// Disposes and nulls each outlet; the null checks allow repeated calls.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (_tableView != null)
			{
				_tableView.Dispose();
				_tableView = null;
			}

			if (_nextButton != null)
			{
				_nextButton.Dispose();
				_nextButton = null;
			}
		}
	}
}
