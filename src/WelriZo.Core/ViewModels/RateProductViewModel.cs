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
			IsBusy = true;

			await _service.RateProduct(Product.Id, (Rating)Rating, _loginViewModel.AccessToken);

			await _service.AddReview(Review, Product.Id, _loginViewModel.AccessToken);

			var review = new Review {
				Brand = new Brand {
					Id = Product.BrandId,
					Name = Product.BrandName,
				},
				ReviewText = Review,
				Date = DateTimeOffset.Now,
				Product = new Product {
					Id = Product.Id,
					BrandId = Product.BrandId,
					BrandName = Product.BrandName,
					Name = Product.Name,
					TotalReviews = Product.TotalReviews + 1
				},
				Rating = (Rating)Rating,
				User = _loginViewModel.User
			};

			_productViewModel.AddReview (review);

			IsBusy = false;
		}

		public override void Clear ()
		{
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
