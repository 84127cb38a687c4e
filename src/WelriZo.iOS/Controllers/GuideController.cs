/*
 * Builds a read-only table that explains how foods are rated. It has four sections of fixed text,
 * followed by one section for each loaded category, each with three rating rows. The controller
 * and its nested TableSource each resolve a ProductViewModel from ServiceContainer. Each time the
 * view appears, the controller awaits the quality texts and then the categories, and then reloads
 * the table. Until Categories is set, the source reports only the four fixed sections, so no
 * category header or rating row is requested before then. A failed load is logged and shown in an
 * alert.
 */
using System;

using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core.ViewModels;
using WelriZo.Core;
using MonoTouch;
using WelriZo.Core.Data;
using System.Drawing;

namespace WelriZo.iOS
{
	public partial class GuideController : UIViewController
	{
		private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel> ();

        public GuideController (IntPtr handle) : base (handle)
        {

            Title = "How Foods are Chosen";
        }

        public override void ViewDidLoad ()
        {
            base.ViewDidLoad ();
            // The source is set once here; data loaded later reaches the table only through the
            // ReloadData call in ViewWillAppear.
            _tableView.Source = new TableSource ();

            // Before iOS 7 the table draws no separator lines between rows.
            if (!Helpers.IsiOS7)
                _tableView.SeparatorStyle = UITableViewCellSeparatorStyle.None;
        }

        /// <summary>
        /// Runs on every appearance, so both loads are called again each time. Because the method
        /// is async void, failures never reach a caller and are handled only by the catch below.
        /// </summary>
        public async override void ViewWillAppear (bool animated)
        {
            base.ViewWillAppear (animated);

            try {
                await _productViewModel.LoadAllQualityText ();
                await _productViewModel.LoadCategories ();

                // Reloading only after both awaits means section counts, headers and rows are all
                // read from a view model that has finished both loads.
                _tableView.ReloadData ();
            } catch (Exception ex) {
                Logger.Log ("Error with LoadQualityText", ex);
                new UIAlertView ("Oops!", "Something went wrong, try again later.", null, "Ok").Show ();
            }

        }
    
		public class TableSource : UITableViewSource
		{
			private const string CellName = "DefaultCell";
			private const string QualityCellName = "QualityCell";
			/// <summary>
			/// This reference is the source's only state, so every count, title and cell is
			/// computed from the model at the moment the table asks for it.
			/// </summary>
			private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel> ();
			
			public TableSource ()
			{
			}
		
			public override int NumberOfSections (UITableView tableView)
			{
				if (_productViewModel.Categories == null)
					return 4;
                // For example, 10 loaded categories give 14 sections.
                return 4 + _productViewModel.Categories.Length;
			}
			
			public override int RowsInSection (UITableView tableview, int section)
			{
				switch (section) {
				case 0:
				case 1:
				case 2:
				case 3:
					return 1;
				default:
					// There are 3 instances of QualityText in each section
					return 3;
				}
			}
			
			public override string TitleForHeader (UITableView tableView, int section)
			{
				switch (section) {
				case 0:
					return "  Quality - How Foods are Chosen for the Guide";
				case 1:
					return "  What determines the quality of a product?";
				case 2:
					return "  Who chooses these products?";
				case 3:
					return "  How foods are chosen in each category";
				default:
					// Section 4 is the first category, so section 7 shows Categories[3]; the two
					// leading spaces match the indent of the fixed headers.
					return "  " + _productViewModel.Categories [section - 4].Name;
				}
			}
			
			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				switch (indexPath.Section) {
				case 0: {
						// Each fixed-text cell is built fresh rather than dequeued, with a clear
						// label over a middle-row image and a pressed image for selection.
						var cell = new UITableViewCell (UITableViewCellStyle.Default, CellName) {
							TextLabel = {	Font = Theme.RegularMediumFont,
							TextColor= Theme.LightGray,
							BackgroundColor = UIColor.Clear,
							},
							BackgroundView = new UIImageView { Image = Theme.RowMiddle},
							SelectedBackgroundView	= new UIImageView { Image = Theme.RowMiddlePress },
						};
						
						// A line count of zero lets the text wrap onto as many lines as it needs
						// within the fixed height set in GetHeightForRow.
						cell.TextLabel.Lines = 0;
						cell.TextLabel.Text = "The Harvest Nutrition Society (HNS) is a nutrition education non-profit started in 1999, dedicated to research, education, and activism on health promoting, traditionally prepared, nutrient-dense, whole foods in the human diet. Their shopping guide has been released annually since 2004, and is the ONLY guide of its kind, which truly rates foods on their nutrient density and lack of additives and processing.";
						
						return cell;
					}
				case 1: {
						var cell = new UITableViewCell (UITableViewCellStyle.Default, CellName) {
							TextLabel = {	Font = Theme.RegularMediumFont,
							TextColor= Theme.LightGray,
							BackgroundColor = UIColor.Clear,
							},
							BackgroundView = new UIImageView { Image = Theme.RowMiddle},
							SelectedBackgroundView	= new UIImageView { Image = Theme.RowMiddlePress },
						};
						
						cell.TextLabel.Lines = 0;
						cell.TextLabel.Text = "Food quality is assessed based on proven nutrition principles including plants and animals raised in healthy ways on mineral-rich soil; and grains, legumes, fruits and vegetables that are packaged in ways that preserve and enhance their naturally occurring nutrients.\r\r" +
							"Key ranking factors include: nutrient density, organic, bio-dynamic, seasonal, raw, fermented, grass-fed, \r" +
							"pastured, humanely raised, wild, and sprouted. Foods must be in their whole form, have no additives, artificial flavors, MSG, or trans-fats. \r\r" +
							"Each of the 30 food and beverage categories have their own unique set of criteria to determine if the product should be ranked as BEST , GOOD , or AVOID.";
						return cell;
					}
				case 2: {
						var cell = new UITableViewCell (UITableViewCellStyle.Default, CellName) {
							TextLabel = {	Font = Theme.RegularMediumFont,
							TextColor= Theme.LightGray,
							BackgroundColor = UIColor.Clear,
							},
							BackgroundView = new UIImageView { Image = Theme.RowMiddle},
							SelectedBackgroundView	= new UIImageView { Image = Theme.RowMiddlePress },
						};
						
						cell.TextLabel.Lines = 0;
						cell.TextLabel.Text = "Since 2004, the non-profit Harvest Nutrition Society s team of food experts has scrutinized thousands of products and brands from small local farms to big ones who retail their products in grocery stores.";
						
						return cell;
					}
				case 3: {
						var cell = new UITableViewCell (UITableViewCellStyle.Default, CellName) {
							TextLabel = {	Font = Theme.RegularMediumFont,
							TextColor= Theme.LightGray,
							BackgroundColor = UIColor.Clear,
							},
							BackgroundView = new UIImageView { Image = Theme.RowMiddle},
							SelectedBackgroundView	= new UIImageView { Image = Theme.RowMiddlePress },
						};
						
						cell.TextLabel.Lines = 0;
						cell.TextLabel.Text = "Note: If you d like to print this summary, email us using the Contact Us menu, and ask for the Quality Guide: How Foods are Chosen.";
						
						return cell;
					}
				default:
					// Rating rows come from cells the table keeps under the QualityCell identifier
					// rather than being built here.
					var qualityCell = (tableView.DequeueReusableCell (QualityCellName) as QualityCell);
					// Flattens section and row into one index: section 5, row 2 gives (1 * 3) + 2
					// = 5. Qualities must therefore list three entries per category, in category
					// order.
					var row = ((indexPath.Section - 4) * 3) + indexPath.Row;
					qualityCell.Update (_productViewModel.Qualities [row]);
					return qualityCell;
				}
			}
			
			/// <summary>
			/// Heights are fixed per section and do not depend on the text, so editing a fixed text
			/// may also need its height here changed to match.
			/// </summary>
			public override float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
			{
				switch (indexPath.Section) {
				case 0:
					return 250;
				case 1:
					return 420;
				case 2:
					return 160;
				case 3:
					return 120;
				default:
					return 320;
				}
			}
			
			public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
			{
			}
		}
	}
}
