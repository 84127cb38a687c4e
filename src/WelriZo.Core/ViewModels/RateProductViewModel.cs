/*
 * Collects a product, a rating and optional review text, checks them, and sends the rating to the
 * web service. Once the call succeeds, it adds a matching Review with the logged-in user to the
 * shared ProductViewModel, so that product's review list updates at once.
 */
using System;
using System.Threading.Tasks;
using WelriZo.Core.Data;

namespace WelriZo.Core.ViewModels
{
	public class RateProductViewModel : ViewModelBase
	{
		readonly IWebService _service = ServiceContainer.Resolve<IWebService>();
		readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel>();
		readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel>();

		Product _product;
		int? _rating;
		string _review;
			
		public Product Product {
			get { return _product; }
			set { 
				_product = value;
				Validate();
			}
		}

		public int? Rating {
			get { return _rating; }
			set { 
				_rating = value; 
				Validate();
			}
		}

		public string Review {
			get { return _review; }
			set {
				_review = value; 
				Validate();
			}
		}

		public async Task Rate()
		{
			// Product and Rating must be set, and a user logged in, or this throws. On a service
			// failure IsBusy is cleared and the error is rethrown, so the local review is only
			// added after success.
			IsBusy = true;
			try {
				await _service.RateProduct(Product.Id, Rating.Value, Review);
			} catch {
				IsBusy = false;
				throw;
			}

			var review = new Review {
				ProductId = Product.Id,
				Text = Review,
				Date = DateTime.Now,
				Rating = Rating.Value,
				UserId = _loginViewModel.User.Id,
				User = _loginViewModel.User
			};

			_productViewModel.AddReview (review);

			IsBusy = false;
		}

		public override void Clear ()
		{
			// Writes the fields directly, so validation does not run here.
			_product = null;
			_rating = null;
			_review = null;
		}

		protected override void Validate ()
		{
			ValidProperty (() => _product == null, "You must select a product.");
			ValidProperty (() => !_rating.HasValue, "You must select a rating.");

			base.Validate ();
		}
	}
}
