/*
 * Holds the state of one product screen and loads it from the web service: name and brand, which
 * are checked on each set, plus photo, quality category, quality texts, categories and reviews.
 * LoadProduct copies the fetched product's brand, name and category into the model's own
 * properties and then loads the quality texts. UpdateQualityText filters those texts by
 * QualityCategoryId, so that id must be set before they load. Categories fall back to a built-in
 * list when the service call fails. AddReview lets RateProductViewModel show a new review without
 * fetching again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriZo.Core.Data;

namespace WelriZo.Core.ViewModels
{
	public class ProductViewModel : ViewModelBase
	{
		readonly IWebService _service = ServiceContainer.Resolve<IWebService> ();
		readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel> ();

		string _name;
		Brand _brand;

		public QualityText[] Qualities { get; private set; }

		public Category[] Categories { get; private set; }

		public Review[] Reviews { get; private set; }

		public string Name {
			get { return _name; }
			set { 
				_name = value; 
				Validate ();
			}
		}

		public Brand Brand {
			get { return _brand; }
			set { 
				_brand = value; 
				Validate ();
			}
		}

		public Product Product { get; set; }

		public byte[] Photo { get; set; }

		public int QualityCategoryId { get; set; }

		public QualityText BestQualityText { get; set; }

		public QualityText GoodQualityText { get; set; }

		public QualityText AvoidQualityText { get; set; }

		public bool FromHomeScreen { get; set; }

		/// <summary>
		/// Builds a new array with the given review first and the existing ones after it, so
		/// existing [A, B] plus C gives [C, A, B]. When Reviews is null the result holds just the
		/// new review.
		/// </summary>
		public void AddReview (Review review)
		{
			var reviews = new List<Review> ();
			reviews.Add (review);

			if (Reviews != null)
				reviews.AddRange (Reviews);

			Reviews = reviews.ToArray ();
		}

		public async Task LoadCategories ()
		{
			try {

				Categories = await _service.GetCategories ();

			} catch {
				// Any exception from GetCategories lands here, so Categories is set to the
				// built-in list instead of being left unset.
				Categories = _backupCategories;
			}
		}

		public async Task LoadProduct (int productId)
		{
			// The result is used at once with no null check, so GetProduct must return a product.
			Product = await _service.GetProduct (productId);

			// Brand and Name are set through their properties, so validation runs after each of
			// them.
			Brand = new Brand {
				Id = Product.BrandId,
				Name = Product.BrandName
			};

			Name = Product.Name;
			QualityCategoryId = Product.CategoryId;
			FromHomeScreen = true;

			// This runs last because UpdateQualityText filters by the QualityCategoryId set above.
			await LoadQualityText ();
		}

		public async Task LoadReviews ()
		{
			// Product must already be set, for example by LoadProduct, or this throws.
			Reviews = await _service.GetReviews (Product.Id);
		}

		public async Task AddProduct ()
		{
			// The finally clears IsBusy even when AddProduct fails, and the exception still
			// reaches the caller; Brand must be non-null here.
			IsBusy = true;
			try {
				await _service.AddProduct (Name, Brand.Id, Photo);
			} finally {
				IsBusy = false;
			}
		}

		public async Task LoadQualityText ()
		{
			Qualities = await _service.GetQualityText ();

			UpdateQualityText ();
		}

		public async Task LoadAllQualityText ()
		{
			Qualities = await _service.GetQualityText ();

			UpdateQualityText ();
		}

		/// <summary>
		/// Picks the first text for each quality level in the current category, and sets a slot to
		/// null when no text matches; Qualities must be loaded first.
		/// </summary>
		void UpdateQualityText ()
		{
			BestQualityText = Qualities.FirstOrDefault (q => q.CategoryId == QualityCategoryId && q.Quality == Quality.Best);
			GoodQualityText = Qualities.FirstOrDefault (q => q.CategoryId == QualityCategoryId && q.Quality == Quality.Good);
			AvoidQualityText = Qualities.FirstOrDefault (q => q.CategoryId == QualityCategoryId && q.Quality == Quality.Avoid);
		}

		protected override void Validate ()
		{
			// Both rules are re-checked on every Name or Brand set, before the base validation
			// runs.
			ValidProperty (() => string.IsNullOrEmpty (_name), "Name is empty.");
			ValidProperty (() => _brand == null, "No brand selected.");

			base.Validate ();
		}

		/// <summary>
		/// Returns the position of q's category in Categories, so the first category ranks 0; it
		/// returns int.MaxValue when no categories are loaded or the id is not found.
		/// </summary>
		int Rank (QualityText q)
		{
			if (Categories == null) {
				return int.MaxValue;
			}

			var category = Categories.FirstOrDefault (c => c.Id == q.CategoryId);

			if (category == null) {
				return int.MaxValue;
			}

			return Array.IndexOf (Categories, category);
		}

		//FOR BACKUP DATA IF API FAILS
		readonly Category[] _backupCategories = new[] {
			new Category{ Id = 23, Name = "Milk"},
			new Category{ Id = 12, Name = "Cream"},
			new Category{ Id = 3, Name = "Butter & Ghee"},
			new Category{ Id = 5, Name = "Aged Cheese"},
			new Category{ Id = 6, Name = "Fresh Cheese"},
			new Category{ Id = 31, Name = "Yogurt & Kefir"},
			new Category{ Id = 18, Name = "Ice Cream"},
			new Category{ Id = 16, Name = "Fruits & Vegetables"},
			new Category{ Id = 17, Name = "Grains & Legumes"},
			new Category{ Id = 21, Name = "Fresh Meat"},
			new Category{ Id = 4, Name = "Bacon, Ham & Sausage"},
			new Category{ Id = 27, Name = "Seafood"},
			new Category{ Id = 13, Name = "Eggs"},
			new Category{ Id = 25, Name = "Pemmican & Jerky"},
			new Category{ Id = 24, Name = "Nuts & Seeds"},
			new Category{ Id = 8, Name = "Fish Oils"},
			new Category{ Id = 20, Name = "Lacto-fermented Vegetables"},
			new Category{ Id = 19, Name = "Lacto-fermentation Starters"},
			new Category{ Id = 2, Name = "Bread"},
			new Category{ Id = 15, Name = "Flour & Baking Supplies"},
			new Category{ Id = 7, Name = "Coconut"},
			new Category{ Id = 14, Name = "Fats & Oils"},
			new Category{ Id = 29, Name = "Soups & Stocks"},
			new Category{ Id = 9, Name = "Condiments"},
			new Category{ Id = 26, Name = "Salt & Spices"},
			new Category{ Id = 1, Name = "Beverages"},
			new Category{ Id = 30, Name = "Sweeteners"},
			new Category{ Id = 28, Name = "Snack Foods"},
			new Category{ Id = 10, Name = "Cookies, Bars & Muffins"},
			new Category{ Id = 11, Name = "Crackers"}
		};
	}
}
