/*
 * Declares the asynchronous server API that the app's models call. Login calls, session checks and
 * user creation or updates each return a User. Lookups return categories, brands, products,
 * reviews, news and quality texts. Write calls cover ratings, flags, feedback, profile changes and
 * subscriptions.
 */
using System.Threading;
using System.Threading.Tasks;

namespace WelriZo.Core.Data
{
	public interface IWebService
	{
		string Domain { get; set; }

		string Session { get; set; }

		Task<User> Login (string email, string password);

		Task<User> LoginWithFacebook (User user);

		Task<User> ValidateSession (int userId);

		Task<User> CreateUser (User user);

		Task<User> UpdateUser (User user);

		Task<Category[]> GetCategories ();

		Task<Product[]> GetProductsForBrand (int brandId);

		/// <summary>
		/// Only category and searchText are required. The defaults search all four entity kinds,
		/// Good plus Best quality and alphabetical order, with no availability bits set. They also
		/// ask for page 0 and use a token that can never be cancelled.
		/// </summary>
		Task<SearchResult> Search (int? category, string searchText, Filter filter = Filter.All, Quality quality = Quality.Both, Sort sort = Sort.Alphabetical, Availability availability = Availability.None, int page = 0, CancellationToken token = new CancellationToken ());

		Task RateProduct (int productId, int rating, string review);

		Task<Brand> AddBrand (Brand brand);

		Task SendFeedback (string subject, string message);

		Task FlagProduct (int productId, string message);

		Task FlagBrand (int brandId, string message);

		Task<UserActivity[]> GetUserActivity (int userId);

		Task AddProduct (string name, int brandId, byte[] photo);

		Task<Review[]> GetReviews (int productId);

		Task<NewsPost[]> GetNews ();

		Task<Brand[]> GetBrands ();

		Task<QualityText[]> GetQualityText ();

		/// <summary>
		/// The @ prefix lets the C# keyword private serve as the parameter name.
		/// </summary>
		Task UpdatePrivacy (int userId, bool @private);

		Task UpdateBio (int userId, string bio);

		Task<Brand> GetBrand (int brandId);

		Task<Product> GetProduct (int productId);

		Task<Subscription> AddSubscription (int userId, InAppPurchase purchase);

		Task ResetPassword (string email);
	}
}
