/*
 * Lets the user choose a brand from a table, either by scrolling the full list or by typing into a
 * search bar, and then moves on to a product screen or an add-brand screen. Each time the view
 * appears, the brands are reloaded through the view model and the main table is refreshed. Two
 * table sources share the row and selection logic. The main source puts an add row above the
 * brands, while the search source shows the matching brands or, when none match, a single add row.
 * The search delegate passes each typed string to the search source, which filters again on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
    public partial class SelectBrandController : BaseController
    {
        /// <summary>
        /// Used here only to load the brands; the table sources resolve their own view model
        /// references to read the list.
        /// </summary>
        private readonly BrandViewModel _brandViewModel = ServiceContainer.Resolve<BrandViewModel>();

        public SelectBrandController(IntPtr handle)
            : base(handle)
        {
            Title = "Select Brand";
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // Initialize main table view.
            _tableView.Source = new TableSource(this);

            // Initialize search display controller.
            _searchBar.BackgroundImage = Theme.BackgroundGray.ToImage();

            // One search source instance is shared with the delegate, so the text the delegate
            // stores is the text this source filters on.
            var searchSource = new SearchTableSource(this);
            SearchDisplayController.SearchResultsSource = searchSource;
            SearchDisplayController.Delegate = new SearchDisplayDelegate(searchSource);

            // On iOS 7 the search results separators get a zero inset, so they start at the row's
            // edge.
            if (Helpers.IsiOS7)
            {
                SearchDisplayController.SearchResultsTableView.SeparatorInset = new UIEdgeInsets();
            }
        }

        /// <summary>
        /// Brands are reloaded on every appearance, not just once. The table is refreshed only
        /// after loading completes; on failure the error is logged, an alert is shown and the table
        /// is not reloaded.
        /// </summary>
        public override async void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);

            try
            {
                await _brandViewModel.LoadBrands();
                _tableView.ReloadData();
            }
            catch (Exception ex)
            {
                Logger.Log("Error Loading Brands", ex);
                new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok").Show();
            }
        }

        /// <summary>
        /// Main table source: row 0 is the add-brand row and row n shows Brands[n - 1].
        /// </summary>
        private class TableSource : UITableViewSource
        {
            protected const string BrandCellName = "BrandCell";
            protected readonly UIViewController _controller;
            protected readonly BrandViewModel _brandViewModel = ServiceContainer.Resolve<BrandViewModel>();
            protected readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();

            public TableSource(UIViewController controller)
            {
                _controller = controller;
            }

            public override int RowsInSection(UITableView tableView, int section)
            {
                // A null brand list yields one row, the add row; three brands give 3 + 1 = 4 rows.
                return _brandViewModel.Brands?.Length + 1 ?? 1;
            }

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                switch (indexPath.Row)
                {
                    case 0:
                    {
                        UITableViewCell cell = tableView.DequeueReusableCell(BrandCellName);
                        cell.BackgroundView = new UIImageView {Image = Theme.RowTop};
                        cell.TextLabel.Text = "Add a New Brand";
                        cell.TextLabel.Font = Theme.BoldMediumFont;
                        cell.TextLabel.TextColor = Theme.DarkGray;
                        cell.TextLabel.BackgroundColor = UIColor.Clear;
                        cell.AccessoryView = new UIImageView(new RectangleF(0f, 0f, 18f, 18f))
                                             {
                                                     Image = Theme.GrayAdd
                                             };
                        return cell;
                    }
                    default:
                    {
                        UITableViewCell cell = tableView.DequeueReusableCell(BrandCellName);
                        cell.BackgroundView = new UIImageView {Image = Theme.RowMiddle};
                        cell.TextLabel.Text = _brandViewModel.Brands[indexPath.Row - 1].Name;
                        cell.TextLabel.Font = Theme.BoldMediumFont;
                        cell.TextLabel.TextColor = Theme.DarkGray;
                        cell.TextLabel.BackgroundColor = UIColor.Clear;
                        // Replaces any add icon that a reused cell may carry over from row 0 with
                        // an empty view.
                        cell.AccessoryView = new UIImageView(RectangleF.Empty);
                        return cell;
                    }
                }
            }

            public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
            {
                tableView.DeselectRow(indexPath, true);

                switch (indexPath.Row)
                {
                    case 0:
                        // Clears any name left from an earlier search so the add screen starts
                        // empty; the search source instead pre-fills this name.
                        _brandViewModel.BrandName = string.Empty;
                        _controller.PerformSegue("AddBrandScreen", this);
                        break;
                        
                    default:
                        // The selected brand is handed to the product view model before the segue,
                        // with the index shifted by one for the add row.
                        _productViewModel.Brand = _brandViewModel.Brands[indexPath.Row - 1];
                        _controller.PerformSegue("SuggestProductScreen", this);
                        break;
                }
            }
        }

        /// <summary>
        /// Search results source that keeps the base fields but replaces the row layout: here brand
        /// rows start at 0, and the add row appears only when nothing matches.
        /// </summary>
        private class SearchTableSource : TableSource
        {
            private string _searchText;

            public SearchTableSource(UIViewController controller)
                : base(controller)
            {
            }

            public string SearchText
            {
                get { return _searchText; }
                set { _searchText = value; }
            }

            public override int RowsInSection(UITableView tableView, int section)
            {
                // Empty or missing search text and a null brand list both give zero matches, which
                // still shows one add row.
                return Filter().Count() < 1 ? 1 : Filter().Count();
            }

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                if (Filter().Count() < 1)
                {
                    UITableViewCell cell = tableView.DequeueReusableCell(BrandCellName);
                    // A new cell is created when none can be dequeued.
                    if (cell == null)
                    {
                        cell = new UITableViewCell(UITableViewCellStyle.Default, BrandCellName);
                    }
                    cell.BackgroundView = new UIImageView {Image = Theme.RowTop};
                    cell.TextLabel.Text = "Add a New Brand";
                    cell.TextLabel.Font = Theme.BoldMediumFont;
                    cell.TextLabel.TextColor = Theme.DarkGray;
                    cell.TextLabel.BackgroundColor = UIColor.Clear;
                    cell.AccessoryView = new UIImageView(new RectangleF(0f, 0f, 18f, 18f))
                                         {
                                                 Image = Theme.GrayAdd
                                         };
                    return cell;
                }
                else
                {
                    // The row index maps straight into the filtered sequence because no add row
                    // comes before the matches.
                    Brand brand = Filter().Skip(indexPath.Row).First();
                    UITableViewCell cell = tableView.DequeueReusableCell(BrandCellName);
                    if (cell == null)
                    {
                        cell = new UITableViewCell(UITableViewCellStyle.Default, BrandCellName);
                        cell.TextLabel.TextColor = Theme.DarkGray;
                        cell.TextLabel.BackgroundColor = UIColor.Clear;
                        cell.TextLabel.Font = Theme.BoldMediumFont;
                    }

                    cell.BackgroundView = new UIImageView {Image = Theme.RowMiddle};
                    // Clears an add icon left on a reused cell.
                    cell.AccessoryView = null;
                    cell.TextLabel.Text = brand.Name;
                    return cell;
                }
            }

            public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
            {
                if (Filter().Count() < 1)
                {
                    // The typed search text becomes the starting brand name on the add screen.
                    _brandViewModel.BrandName = _controller.SearchDisplayController.SearchBar.Text;
                    _controller.PerformSegue("AddBrandScreen", this);
                }
                else
                {
                    _productViewModel.Brand = Filter().Skip(indexPath.Row).First();
                    _controller.PerformSegue("SuggestProductScreen", this);
                }
            }

            /// <summary>
            /// Filters by case-insensitive substring: search text "  Ac " becomes "ac" and matches
            /// a brand named "Acme". Only the search text is trimmed, not the names. The query is
            /// rebuilt on each call, so it reflects the current text and brand list.
            /// </summary>
            private IEnumerable<Brand> Filter()
            {
                if (string.IsNullOrEmpty(SearchText) || _brandViewModel.Brands == null)
                    return Enumerable.Empty<Brand>();

                string searchText = SearchText.ToLower().Trim();
                return _brandViewModel.Brands.Where(b => b.Name.ToLower().Contains(searchText));
            }
        }

        private class SearchDisplayDelegate : UISearchDisplayDelegate
        {
            private readonly SearchTableSource _searchSource;

            public SearchDisplayDelegate(SearchTableSource searchSource)
            {
                _searchSource = searchSource;
            }

            /// <summary>
            /// Stores the new text and returns true so the results table reloads, which runs Filter
            /// again with that text.
            /// </summary>
            public override bool ShouldReloadForSearchString(UISearchDisplayController controller, string forSearchString)
            {
                _searchSource.SearchText = forSearchString;
                return true;
            }
        }
    }
}
