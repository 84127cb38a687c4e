/*
 * Supplies the rows of the search results table from the search view model's current results, in
 * five fixed sections: categories, products, brands, users and a final no-results message. Each of
 * the first four sections gets an extra "Load More..." row after its items when the view model
 * reports that more are available. Tapping that row loads more results and reloads the whole
 * table. Tapping an item stores it on the matching view model and performs a segue, but only for a
 * signed-in user with a subscription; otherwise the subscribe alert passed to the constructor is
 * shown. The no-results row is always present and is hidden by a zero height whenever there are
 * results.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Linq;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;

#endregion

namespace WelriZo.iOS
{
	public class SearchTableSource : UITableViewSource
	{
		/// <summary>
		/// Controller that performs the segues when an item is tapped.
		/// </summary>
		private readonly UIViewController _controller;
        private readonly SearchViewModel _searchViewModel;
		private const string CategoryCellName = "CategoryCell";
		private const string ProductCellName = "ProductCell";
		private const string BrandCellName = "BrandCell";
        private const string UserCellName = "UserCell";
		private const string LoadMoreCellName = "LoadMoreCell";
        /// <summary>
        /// Item view models resolved from the service container; RowSelected sets the tapped item
        /// on one of them before segueing to its screen.
        /// </summary>
        private readonly BrandViewModel _brandViewModel = ServiceContainer.Resolve<BrandViewModel>();
		private readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();
        private readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel>();
        private readonly UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel>();
        UIAlertView _subscribeAlertView;

		public SearchTableSource(UIViewController controller, bool isCategory,  UIAlertView subscribeAlertView, SearchViewModel searchViewModel = null)
		{
			_controller = controller;
			_searchViewModel = searchViewModel ?? ServiceContainer.Resolve<SearchViewModel>();
            _isCategory = isCategory;
            _subscribeAlertView = subscribeAlertView;
		}

		/// <summary>
		/// Sections 0 to 3 hold categories, products, brands and users; section 4 holds the single
		/// no-results row.
		/// </summary>
		public override int NumberOfSections(UITableView tableView)
		{
			return 5;
		}

		public override float GetHeightForHeader(UITableView tableView, int section)
		{
            // Missing or empty sections get a zero-height header, so no blank header strip is
            // shown above them.
            if (_searchViewModel.Results == null)
				return 0f;

			if (section == 0 && (_searchViewModel.Results.Categories == null || _searchViewModel.Results.Categories.Length == 0))
				return 0f;
			if (section == 1 && (_searchViewModel.Results.Products == null || _searchViewModel.Results.Products.Length == 0))
				return 0f;
			if (section == 2 && (_searchViewModel.Results.Brands == null || _searchViewModel.Results.Brands.Length == 0))
				return 0f;
            if (section == 3 && (_searchViewModel.Results.Users == null || _searchViewModel.Results.Users.Length == 0))
                return 0f;
            if (section == 4)
                return 0f;
			// Only non-empty sections 0 to 3 reach this line.
			return 20f;
		}

		public override UIView GetViewForHeader(UITableView tableView, int section)
		{
            if (_searchViewModel.Results == null)
				return null;

			if (section == 0 && (_searchViewModel.Results.Categories == null || _searchViewModel.Results.Categories.Length == 0))
				return null;
			if (section == 1 && (_searchViewModel.Results.Products == null || _searchViewModel.Results.Products.Length == 0))
				return null;
			if (section == 2 && (_searchViewModel.Results.Brands == null || _searchViewModel.Results.Brands.Length == 0))
				return null;
            if (section == 3 && (_searchViewModel.Results.Users == null || _searchViewModel.Results.Users.Length == 0))
                return null;

			// Section 4 is not excluded above, so it gets an untitled label, but
			// GetHeightForHeader gives that header zero height.
			var labelHeader = new UILabel ();
			labelHeader.Font = Theme.RegularSmallFont;
			labelHeader.TextColor = Theme.DarkGray;
			labelHeader.BackgroundColor = Theme.HeaderColor;
			if (section == 0)
				labelHeader.Text = "  CATEGORIES";
			else if (section == 1)
				labelHeader.Text = "  PRODUCTS";
			else if (section == 2)
				labelHeader.Text = "  BRANDS";
            else if (section == 3)
				labelHeader.Text = "  USERS";

			return labelHeader;
		}

	    public override int RowsInSection(UITableView tableview, int section)
		{
			// Without results, every section has no rows, including the no-results one, so GetCell
			// and GetHeightForRow only run once Results is set.
			if (_searchViewModel.Results == null)
				return 0;
			if (section == 0)
			{
				if (_searchViewModel.Results.Categories == null)
					return 0;

				// Adds one row for Load More. For example, 3 categories with HasMoreCategories
				// gives 4 rows, and row 3 is the Load More row.
				return _searchViewModel.HasMoreCategories ? _searchViewModel.Results.Categories.Length + 1 : _searchViewModel.Results.Categories.Length;
			}
			if (section == 1)
			{
				if (_searchViewModel.Results.Products == null)
					return 0;

				return _searchViewModel.HasMoreProducts ? _searchViewModel.Results.Products.Length + 1 : _searchViewModel.Results.Products.Length;
			}
			if (section == 2)
			{
				if (_searchViewModel.Results.Brands == null)
					return 0;

				return _searchViewModel.HasMoreBrands ? _searchViewModel.Results.Brands.Length + 1 : _searchViewModel.Results.Brands.Length;
			}
            if (section == 3)
            {
                if (_searchViewModel.Results.Users == null)
                    return 0;

                return _searchViewModel.HasMoreUsers ? _searchViewModel.Results.Users.Length + 1 : _searchViewModel.Results.Users.Length;
            }
            if (section == 4)
                return 1;//no results cell
			return 0;
		}

		public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
		{
			if (indexPath.Section == 0)
			{
				// A row index equal to the item count can only be the extra Load More row added by
				// RowsInSection.
				if (indexPath.Row >= _searchViewModel.Results.Categories.Length)
				{
				    return GetLoadMoreCell(tableView);
				}
				var category = _searchViewModel.Results.Categories[indexPath.Row];
				// Requires the table to return a CategoryCell for this identifier; the as cast
				// gives null for any other cell type. The other item sections depend on their own
				// identifiers in the same way.
				var cell = tableView.DequeueReusableCell(CategoryCellName) as CategoryCell;
				cell.Update(category);
				return cell;
			}
			if (indexPath.Section == 1)
			{
				if (indexPath.Row >= _searchViewModel.Results.Products.Length)
				{
					return GetLoadMoreCell(tableView);
				}
				var product = _searchViewModel.Results.Products[indexPath.Row];
				var cell = tableView.DequeueReusableCell(ProductCellName) as ProductCell;
				cell.Update(product);
				return cell;
			}
			if (indexPath.Section == 2)
			{
				if (indexPath.Row >= _searchViewModel.Results.Brands.Length)
				{
					return GetLoadMoreCell(tableView);
				}
				var brand = _searchViewModel.Results.Brands[indexPath.Row];
				var cell = tableView.DequeueReusableCell(BrandCellName) as BrandCell;
				cell.Update(brand, false);
				return cell;
            }
            if (indexPath.Section == 3)
            {
                if (indexPath.Row >= _searchViewModel.Results.Users.Length)
                {
                    return GetLoadMoreCell(tableView);
                }
                var user = _searchViewModel.Results.Users[indexPath.Row];
                var cell = tableView.DequeueReusableCell(UserCellName) as UserCell;
                cell.Update(user);
                return cell;
            }
            if (indexPath.Section == 4) //no results cell
            {
                // Built fresh each time rather than dequeued, with unlimited lines so the long
                // message wraps.
                var cell = new UITableViewCell(UITableViewCellStyle.Default, (NSString)null);
                cell.TextLabel.Lines = 0;
                cell.TextLabel.Font = Theme.SearchFont;
                var boldStringAttributes = new UIStringAttributes()
                {
                    Font = Theme.BoldSearchFont
                };
                if (_isCategory)
                {
                    var noResult = new NSMutableAttributedString("No results for " + _searchViewModel.SearchText + " in the " + _searchViewModel.Category.Name + " category. Try your search from the 'Home' screen, or in a different category.");
                    // "No results for " is 15 characters, so the query starts at index 15 and is
                    // bolded.
                    noResult.SetAttributes(boldStringAttributes, new NSRange(15, _searchViewModel.SearchText.Length));
                    // " in the " adds 8 more characters, so the category name starts at 15 + query
                    // length + 8. For a 4-character query that is index 27.
                    noResult.SetAttributes(boldStringAttributes, new NSRange(_searchViewModel.SearchText.Length + 23, _searchViewModel.Category.Name.Length));
                    cell.TextLabel.AttributedText = noResult;
                }
                else
                {
                    var noResult = new NSMutableAttributedString("No results for " + _searchViewModel.SearchText + " in the Shopping Guide yet. Use the '+' button on the 'Home' screen to suggest a new brand or product.");
                    noResult.SetAttributes(boldStringAttributes, new NSRange(15, _searchViewModel.SearchText.Length));
                    // Bolds the 14 characters of "Shopping Guide", which starts at the same query
                    // length + 23 offset.
                    noResult.SetAttributes(boldStringAttributes, new NSRange(_searchViewModel.SearchText.Length + 23, 14));
                    cell.TextLabel.AttributedText = noResult;
                }
                return cell;
             }
            // Only sections 0 to 4 exist, so any other section throws.
            throw new Exception("Shouldn't get here!");
		}

        public override float GetHeightForRow(UITableView tableView, NSIndexPath indexPath)
        {
            // The no-results row is always in the table; a zero height hides it whenever
            // HasResults is true.
            if (indexPath.Section == 4)
            {
                if (_searchViewModel.Results.HasResults)
                {
                    return 0f;
                }
                else
                {
                    return 100f;
                }
            }
            else
            {
                // All item and Load More rows share a height of 100 points.
                return 100f;
            }
        }

		private UITableViewCell GetLoadMoreCell(UITableView tableView)
		{
			// The Load More cell is set up only when it is first created; reused cells keep their
			// text and alignment.
			var cell = tableView.DequeueReusableCell(LoadMoreCellName);
			if (cell == null)
			{
				cell = new UITableViewCell(UITableViewCellStyle.Default, LoadMoreCellName);
				cell.TextLabel.Text = "Load More...";
				cell.TextLabel.TextAlignment = UITextAlignment.Center;
			}
			return cell;
		}

		public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
		{
            // Every tap, including Load More, needs a signed-in user with a subscription.
            // Otherwise the alert is shown and the row is deselected at once.
            if (_loginViewModel.User == null || !_loginViewModel.User.HasSubscription)
            {
                _subscribeAlertView.Show();
                tableView.DeselectRow(indexPath, false);
                return;
            }
            if (indexPath.Section == 0)
			{
				// Load More rows return early and skip the final deselect; LoadMore reloads the
				// table when it completes.
				if (indexPath.Row >= _searchViewModel.Results.Categories.Length)
				{
                    LoadMore(tableView, indexPath);
                    return;
				}
				else
				{
					var category = _searchViewModel.Results.Categories[indexPath.Row];
					// Sets the search view model's Category, which the no-results message reads in
					// category mode.
					_searchViewModel.Category = category;
					_controller.PerformSegue("CategoryScreen", this);
				}
			}
			if (indexPath.Section == 1)
			{
				if (indexPath.Row >= _searchViewModel.Results.Products.Length)
				{
                    LoadMore(tableView, indexPath);
                    return;
				}
				else
				{
					var product = _searchViewModel.Results.Products[indexPath.Row];
					_productViewModel.Product = product;
					_controller.PerformSegue("ProductScreen", this);
				}
			}
			if (indexPath.Section == 2)
			{
				if (indexPath.Row >= _searchViewModel.Results.Brands.Length)
				{
					LoadMore(tableView, indexPath);
					return;
				}
				else
				{
					var brand = _searchViewModel.Results.Brands[indexPath.Row];
					_brandViewModel.Brand = brand;
					_controller.PerformSegue("BrandScreen", this);
				}
            }
            if (indexPath.Section == 3)
            {
                if (indexPath.Row >= _searchViewModel.Results.Users.Length)
                {
                    LoadMore(tableView, indexPath);
                    return;
                }
                else
                {
                    var user = _searchViewModel.Results.Users[indexPath.Row];
                    _userViewModel.User = user;
                    _controller.PerformSegue("UserScreen", this);
                }
            }
			// Reached after a segue has started for an item row; deselects with animation.
			tableView.DeselectRow(indexPath, true);
		}
        /// <summary>
        /// Set from the constructor; chooses which no-results message GetCell builds.
        /// </summary>
        bool _isCategory;
		/// <summary>
		/// Because this is async void and no caller can await it, errors are caught and handled
		/// here.
		/// </summary>
		private async void LoadMore(UITableView tableView, NSIndexPath indexPath)
		{
			try
			{
				await _searchViewModel.LoadMore();
			    // Reloads the whole table after the view model's LoadMore finishes, so row counts,
			    // including each section's Load More row, are recomputed.
			    tableView.ReloadData();
			}
			catch (Exception ex)
			{
				Logger.Log("Error Loading More", ex);
				// On failure the user sees a generic alert, and the table is left as it was.
				new UIAlertView(string.Empty, "Oops, something went wrong!", null, "Ok", new string[0]).Show();
			}
		}
	}
}
