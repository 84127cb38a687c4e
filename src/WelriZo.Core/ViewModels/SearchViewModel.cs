/*
 * Keeps search criteria and runs paged searches against the web service. Search always restarts at
 * page 1 and replaces Results. LoadMore asks for the next page and appends its items to Results.
 * The HasMore flags compare the current page with the page count the service reports for each kind
 * of result. Setting SearchText or Category runs validation again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriZo.Core.Data;

namespace WelriZo.Core.ViewModels
{
	public class SearchViewModel : ViewModelBase
	{
		readonly IWebService _service = ServiceContainer.Resolve<IWebService> ();

		int _page = 1;

		string _searchText;
		Category _category;

		public string SearchText {
			get { return _searchText; }
			set { 
				_searchText = value; 
				Validate ();
			}
		}

		public Category Category {
			get { return _category; }
			set { 
				_category = value; 
				Validate ();
			}
		}

		public Filter Filter { get; set; }

		public Quality Quality { get; set; }

		public Sort Sort { get; set; }

		public Availability Availability { get; set; }

		public SearchResult Results { get; private set; }

		/// <summary>
		/// For example, with Pages.Brands = 3, after two LoadMore calls _page is 3 and this becomes
		/// false.
		/// </summary>
		public bool HasMoreBrands { get { return Results != null && Results.Pages != null && _page < Results.Pages.Brands; } }

		public bool HasMoreProducts { get { return Results != null && Results.Pages != null && _page < Results.Pages.Products; } }

		public bool HasMoreUsers { get { return Results != null && Results.Pages != null && _page < Results.Pages.Users; } }

		public bool HasMoreCategories { get { return Results != null && Results.Pages != null && _page < Results.Pages.Categories; } }

		public SearchViewModel ()
		{
			// Sets the default criteria through the same path a later reset uses.
			Clear ();
		}

		public async Task Search (CancellationToken token = default(CancellationToken))
		{
			// ConfigureAwait(false) means the rest of this method, including setting Results and
			// IsBusy, may run off the caller's context.
			_page = 1;
			try {
				IsBusy = true;
				var result = await _service.Search (
					             page: _page,
					             filter: Filter,
					             quality: Quality,
					             sort: Sort,
					             searchText: SearchText,
					             availability: Availability,
					             category: Category == null ? (int?)null : Category.Id,
					             token: token).ConfigureAwait (false);

				// A result that comes back after cancellation is dropped, so an older query cannot
				// overwrite a newer one.
				if (token.IsCancellationRequested)
					return;
				
				Results = result;
			} catch {
			} finally {
				IsBusy = false;
			}
		}


		public async Task LoadMore ()
		{
			try {
				// The page number goes up before the call, so from page 1 this asks for page 2;
				// the catch below steps it back so a retry asks for the same page.
				SearchResult result = await _service.Search (
					                      page: ++_page,
					                      filter: Filter,
					                      quality: Quality,
					                      sort: Sort,
					                      searchText: SearchText,
					                      availability: Availability,
					                      category: Category == null ? (int?)null : Category.Id
				                      ).ConfigureAwait (false);
				
				// Results must come from an earlier Search; null arrays on either side are treated
				// as empty.
				var brands = new List<Brand> (Results.Brands ?? new Brand[0]);
				var categories = new List<Category> (Results.Categories ?? new Category[0]);
				var products = new List<Product> (Results.Products ?? new Product[0]);
				var users = new List<User> (Results.Users ?? new User[0]);

				if (result.Brands != null)
					brands.AddRange (result.Brands);
				
				if (result.Categories != null)
					categories.AddRange (result.Categories);
				
				if (result.Products != null)
					products.AddRange (result.Products);
				
				if (result.Users != null)
					users.AddRange (result.Users);

				var finalResult = new SearchResult { Brands = brands.ToArray (), Categories = categories.ToArray (), Products = products.ToArray (), Users = users.ToArray () };

				// The page counts come from the latest response, and the HasMore flags read them.
				finalResult.Pages = result.Pages;

				Results = finalResult;
			} catch {
				_page--;
				throw;
			}
		}

		public override void Clear ()
		{
			// SearchText is set through its property, so validation runs; Category and
			// Availability keep their current values.
			_page = 1;
			SearchText = string.Empty;
			Filter = Filter.All;
			Quality = Quality.Both;
			Sort = Sort.Alphabetical;
			Results = null;
		}

		protected override void Validate ()
		{
			// Valid when either a category is chosen or the search text is non-empty.
			ValidProperty (() => _category == null && string.IsNullOrEmpty (_searchText), "SearchText is empty and no category selected.");

			base.Validate ();
		}
	}
}
