/*
 * Wraps a JSON web API behind async methods that take and return the app's data types. Each public
 * call builds a relative path and an optional body, then goes through GetAsync, PostAsync or
 * PutAsync. Those helpers prefix BaseUrl, add the Session token as an auth_token query parameter,
 * and log the traffic with the token masked. The returned text is deserialized into a response
 * type and passed to Throw, which turns a failed Success flag into an exception. Domain and
 * Session are settable state shared by every request, so Session must be set before calls that
 * need authentication.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Collections.Generic;
using ModernHttpClient;
using System.Threading;
using Newtonsoft.Json;
using System.Text;
using System.Linq;
using WelriZo.Core.Data;

namespace WelriZo.Core.API
{
	/// <summary>
	/// Implements IWebService; one instance holds a single HttpClient, reused for all requests.
	/// </summary>
	public class WelriZoWebService : IWebService
	{
		/// <summary>
		/// Built over the ModernHttpClient AFNetworkHandler and never replaced, so every request
		/// shares its default headers.
		/// </summary>
		readonly HttpClient _client;
		/// <summary>
		/// Sent as the Accept header on every request and also set as the Content-Type of each POST
		/// and PUT body.
		/// </summary>
		readonly MediaTypeWithQualityHeaderValue _mediaType = new MediaTypeWithQualityHeaderValue("application/json");
		/// <summary>
		/// Properties whose value is null are left out of serialized bodies and skipped when
		/// reading responses.
		/// </summary>
		readonly JsonSerializerSettings _settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };


        public WelriZoWebService()
        {
			_client = new HttpClient(new AFNetworkHandler());
			_client.DefaultRequestHeaders.Accept.Add(_mediaType);

            // All URLs come from Domain at call time, so assigning Domain later redirects every
            // following request.
            Domain = "https://beta.service.example";
        }

        public string Domain { get; set; }
        public string BaseUrl
        {
            get { return Domain + "/api/"; }
        }
        /// <summary>
        /// Auth token appended to every URL by FormatUrl while it is non-empty; Login returns it on
        /// the User but does not store it here.
        /// </summary>
        public string Session { get; set; }

		/// <summary>
		/// Turns a relative path into a full URL with the token. With Session "s1", "categories"
		/// becomes ".../api/categories?auth_token=s1", while "search?q[name_cont]=x" gets
		/// "&amp;auth_token=s1" because it already holds a query.
		/// </summary>
		string FormatUrl (string url)
		{
            url = BaseUrl + url;

            if (!string.IsNullOrEmpty(Session))
            {
                // Chooses "?" or "&" by whether a query string is already present, so paths with
                // their own parameters stay valid.
                if (!url.Contains("?"))
                {
                    url = url + "?auth_token=" + Session;
                }
                else
                {
                    url = url + "&auth_token=" + Session;
                }
            }

			return url;
		}

        /// <summary>
        /// Masks every occurrence of the current token with "***" before text is logged; with no
        /// Session or a null text, the text is returned unchanged.
        /// </summary>
        string Redact(string text)
        {
            if (string.IsNullOrEmpty(Session) || text == null)
                return text;
            return text.Replace(Session, "***");
        }

        /// <summary>
        /// Every GET goes through here; the body is read and returned whatever the HTTP status, so
        /// failures are detected only from the deserialized Success flag.
        /// </summary>
        async Task<string> GetAsync(string url, CancellationToken token = default(CancellationToken))
        {
            url = FormatUrl(url);
            Logger.Log("GET", Redact(url));

            HttpResponseMessage response = await _client.GetAsync(url, token);
            string json = await response.Content.ReadAsStringAsync();
            Logger.Log("RECEIVED", json);

            return json;
        }

        /// <summary>
        /// Serializes the message off the calling thread, then posts it as JSON; only body lengths
        /// are logged, not their contents.
        /// </summary>
        async Task<string> PostAsync(string url, object message, CancellationToken token = default(CancellationToken))
        {
            url = FormatUrl(url);

            string json = await Serialize(message);
            Logger.Log("POST", Redact(url));
            Logger.Log("SENT", json.Length + " characters");
            StringContent content = new StringContent(json)
            {
                Headers = { ContentType = _mediaType }
            };
            HttpResponseMessage response = await _client.PostAsync(url, content, token);
            json = await response.Content.ReadAsStringAsync();
            // The null guard keeps the length log from failing if no text is read.
            Logger.Log("RECEIVED", (json ?? string.Empty).Length + " characters");
            return json;
        }

        /// <summary>
        /// Same flow as PostAsync but uses HTTP PUT, which the update methods use for users/{id}.
        /// </summary>
        async Task<string> PutAsync(string url, object message, CancellationToken token = default(CancellationToken))
        {
            url = FormatUrl(url);

            string json = await Serialize(message);
            Logger.Log("PUT", Redact(url));
            Logger.Log("SENT", json.Length + " characters");
            StringContent content = new StringContent(json)
            {
                Headers = { ContentType = _mediaType }
            };
            HttpResponseMessage response = await _client.PutAsync(url, content, token);
            json = await response.Content.ReadAsStringAsync();
            Logger.Log("RECEIVED", (json ?? string.Empty).Length + " characters");
            return json;
        }

        /// <summary>
        /// Converts a failed response into an exception: the server's Message when present,
        /// otherwise "Unknown error!". A successful response passes through silently.
        /// </summary>
        void Throw(Response response)
        {
            if (!response.Success)
            {
                if (string.IsNullOrEmpty(response.Message))
                    throw new Exception("Unknown error!");
                throw new Exception(response.Message);
            }
        }

        /// <summary>
        /// Runs serialization as a thread-pool task; the token only prevents the task from starting
        /// and cannot stop it once running.
        /// </summary>
        Task<string> Serialize(object message, CancellationToken token = default(CancellationToken))
        {
            return Task.Factory.StartNew(() => JsonConvert.SerializeObject(message, _settings), token);
        }
        Task<T> Deserialize<T>(string json, CancellationToken token = default(CancellationToken))
        {
            return Task.Factory.StartNew(() => JsonConvert.DeserializeObject<T>(json, _settings), token);
        }

        /// <summary>
        /// Posts the email to password/reset and returns nothing; only an error reported by the
        /// server surfaces, as an exception.
        /// </summary>
        public async Task ResetPassword(string email) 
        {
            string json = await PostAsync("password/reset", new { email = email });
            Response response = await Deserialize<Response>(json);
            Throw(response);
        }

        /// <summary>
        /// On success, the server's User is returned with Session copied from the response's
        /// AuthToken, so the caller gets the token with the user.
        /// </summary>
        public async Task<User> Login(string email, string password) 
        {
            string json = await PostAsync("users/sign_in", new { email = email, password = password });
            LoginResponse response = await Deserialize<LoginResponse>(json);
            Throw(response);
            User user = response.User;
            user.Session = response.AuthToken;
            return user;
        }

        /// <summary>
        /// Uses the same sign_in endpoint as Login, sending the Facebook id and the whole user
        /// object instead of a password. The passed user is replaced by the server's copy, not
        /// updated in place.
        /// </summary>
        public async Task<User> LoginWithFacebook(User user)
        {
            string json = await PostAsync("users/sign_in", new { email = user.Email, facebook_id = user.FacebookId, user = user });
            LoginResponse response = await Deserialize<LoginResponse>(json);
            Throw(response);
            user = response.User;
            user.Session = response.AuthToken;
            return user;
        }

        /// <summary>
        /// Fetches users/{userId}; with a token set through Session, a failed response raises from
        /// Throw.
        /// </summary>
        public async Task<User> ValidateSession(int userId) 
        {
            string json = await GetAsync("users/" + userId);
            UserResponse response = await Deserialize<UserResponse>(json);
            Throw(response);
            return response.User;
        }

        /// <summary>
        /// Builds the request body as a dictionary so the two photo keys are only present when a
        /// photo exists; the whole dictionary is nested under "user".
        /// </summary>
        public async Task<User> CreateUser(User user) 
        {
            var args = new Dictionary<string, object>();
            args["email"] = user.Email;
            args["name"] = user.Name;
            args["city"] = user.City;
            args["state"] = user.State;
            args["password"] = user.Password;
            args["password_confirmation"] = user.Confirm;

            if (user.ProfilePhoto != null)
            {
                args["avatar_data"] = user.ProfilePhoto;
            }
            if (user.CoverPhoto != null)
            {
                args["cover_photo_data"] = user.CoverPhoto;
            }

            string json = await PostAsync("users", new { user = args });
            UserResponse response = await Deserialize<UserResponse>(json);
            Throw(response);
            return response.User;
        }

        /// <summary>
        /// Sends the same fields as CreateUser plus the privacy flag, by PUT to users/{Id}; photos
        /// that are null are not sent.
        /// </summary>
        public async Task<User> UpdateUser(User user) 
        {
            var args = new Dictionary<string, object>();
            args["email"] = user.Email;
            args["name"] = user.Name;
            args["city"] = user.City;
            args["state"] = user.State;
            args["password"] = user.Password;
            args["password_confirmation"] = user.Confirm;
            args["private"] = user.Private;

            if (user.ProfilePhoto != null)
            {
                args["avatar_data"] = user.ProfilePhoto;
            }
            if (user.CoverPhoto != null)
            {
                args["cover_photo_data"] = user.CoverPhoto;
            }

            string json = await PutAsync("users/" + user.Id, new { user = args });
            UserResponse response = await Deserialize<UserResponse>(json);
            Throw(response);
            return response.User;
        }

        /// <summary>
        /// Sends only the bio inside "user", so other fields on the server are left as they are by
        /// this request.
        /// </summary>
        public async Task UpdateBio(int userId, string bio)
        {
            string json = await PutAsync("users/" + userId, new { user = new { bio = bio } });
            var response = await Deserialize<UserResponse>(json);
            Throw(response);
        }

        public async Task UpdatePrivacy(int userId, bool @private)
        {
            string json = await PutAsync("users/" + userId, new { user = new { @private = @private } });
            var response = await Deserialize<UserResponse>(json);
            Throw(response);
        }

		public async Task<Category[]> GetCategories ()
		{
            string json = await GetAsync("categories");
            CategoryResponse response = await Deserialize<CategoryResponse>(json);
            Throw(response);
            return response.Categories;
		}

        public async Task<Product[]> GetProductsForBrand(int brandId)
        {
            string json = await GetAsync("brands/" + brandId + "/products");
            ProductsResponse response = await Deserialize<ProductsResponse>(json);
            Throw(response);
            return response.Products;
        }

        /// <summary>
        /// Builds a query string where a parameter is only added when it differs from its default,
        /// so a plain call sends just q[name_cont].
        /// </summary>
        public async Task<SearchResult> Search(
            int? category,
            string searchText,
            Filter filter = Filter.All,
            Quality quality = Quality.Both,
            Sort sort = Sort.Alphabetical, 
            Availability availability = Availability.None,
            int page = 0,
            CancellationToken token = default(CancellationToken))
        {
            // Example: category 3, text "red apple", page 2, Availability.Stores gives
            // "search?q[name_cont]=red%20apple&q[category_id_eq]=3&page=2&sub_filter=store_or_farmers_market".
            StringBuilder uri = new StringBuilder("search?");

            uri.Append("q[name_cont]=");
            // The text is escaped so spaces and "&" cannot break the query; null searches with an
            // empty term.
            uri.Append(Uri.EscapeDataString(searchText ?? string.Empty));

            if (filter != Filter.All)
            {
                uri.Append("&q[filter]=");
                // The enum's name is appended as written, unlike sort below, which is lowercased.
                uri.Append(filter);
            }

            if (quality != Quality.Both)
            {
                uri.Append("&q[quality_rating_name_eq]=");
                uri.Append(quality);
            }

            if (category.HasValue)
            {
                uri.Append("&q[category_id_eq]=");
                uri.Append(category.Value);
            }

            if (sort != Sort.Alphabetical)
            {
                uri.Append("&sort=");
                uri.Append(sort.ToString().ToLowerInvariant());
            }

            // Pages 0 and 1 both mean the first page, so no page parameter is sent for either.
            if (page != 0 && page != 1)
            {
                uri.Append("&page=");
                uri.Append(page);
            }

            // Only these exact values add a sub_filter; Online combined with ThirdParty counts as
            // Online, and None or any other combination adds nothing.
            switch (availability)
            {
                case Availability.Stores:
                    uri.Append("&sub_filter=store_or_farmers_market");
                    break;
                case Availability.Online:
                case Availability.Online | Availability.ThirdParty:
                    uri.Append("&sub_filter=order_by_online");
                    break;
                case Availability.Phone:
                    uri.Append("&sub_filter=order_by_phone");
                    break;
                case Availability.ThirdParty:
                    uri.Append("&sub_filter=third_party_available");
                    break;
            }

            string json = await GetAsync(uri.ToString(), token);
            Console.WriteLine("json Result" + json);
            SearchResponse response = await Deserialize<SearchResponse>(json, token);
            Throw(response);
            // An empty SearchResult is returned instead of null when the response has no results.
            return response.Results ?? new SearchResult();
        }

        public async Task RateProduct(int productId, int rating, string review) 
        {
            // Rating and review are nested under "rating" in the body posted to the product's
            // ratings.
            string json = await PostAsync("product/" + productId + "/ratings", new { rating = new { rating = rating, review = review } });
            Response response = await Deserialize<Response>(json);
            Throw(response);
        }

        /// <summary>
        /// The brand is nested under "brand", and the server's stored copy is returned.
        /// </summary>
        public async Task<Brand> AddBrand(Brand brand)
        {
            string json = await PostAsync("brands", new { brand = brand });
            BrandResponse response = await Deserialize<BrandResponse>(json);
            Throw(response);
            return response.Brand;
        }

        public async Task SendFeedback(string subject, string message)
        {
            string json = await PostAsync("feedback", new { subject = subject, message = message });
            Response response = await Deserialize<Response>(json);
            Throw(response);
        }

        public async Task FlagProduct(int productId, string message)
        {
            // Product and brand flags share this body shape, a message nested under "report".
            string json = await PostAsync("product/" + productId + "/flags", new { report = new { message = message } });
            Response response = await Deserialize<Response>(json);
            Throw(response);
        }

        public async Task FlagBrand(int brandId, string message)
        {
            string json = await PostAsync("brand/" + brandId + "/flags", new { report = new { message = message } });
            Response response = await Deserialize<Response>(json);
            Throw(response);
        }

        /// <summary>
        /// Reads the same users/{userId} resource as ValidateSession but through a response type
        /// that exposes the user's activity lists.
        /// </summary>
        public async Task<UserActivity[]> GetUserActivity (int userId)
        {
            string json = await GetAsync("users/" + userId);
            UserActivityResponse response = await Deserialize<UserActivityResponse>(json);
            Throw(response);

            // Merges added products, product reviews and added brands into one list; each source
            // list that is null is skipped.
            var activities = new List<UserActivity>();
            if (response.User.Activities.Products != null)
            {
                activities.AddRange(response.User.Activities.Products.Select(a => new UserActivity 
                {
                    Type = ActivityType.AddProduct,
                    Name = a.Name,
                    CategoryId = a.CategoryId,
                    ProductId = a.Id,
                    Rating = a.Rating,
                    Review = a.Review,
                    PhotoUrl = a.PhotoUrl,
                    Date = a.Date
                }));
            }
            if (response.User.Activities.Reviews != null)
            {
                // Only reviews whose RatableType is "Product" are kept, and their RatableId
                // becomes the activity's ProductId.
                activities.AddRange(response.User.Activities.Reviews.Where(a => a.RatableType == "Product").Select(a => new UserActivity 
                {
                    Type = ActivityType.ReviewProduct,
                    Name = a.Name,
                    CategoryId = a.CategoryId,
                    ProductId = a.RatableId,
                    Rating = a.Rating,
                    Review = a.Review,
                    PhotoUrl = a.PhotoUrl,
                    Date = a.Date
                }));
            }
            if (response.User.Activities.Brands != null)
            {
                activities.AddRange(response.User.Activities.Brands.Select(a => new UserActivity 
                {
                    Type = ActivityType.AddBrand,
                    Name = a.Name,
                    CategoryId = a.CategoryId,
                    BrandId = a.Id,
                    Rating = a.Rating,
                    Review = a.Review,
                    PhotoUrl = a.PhotoUrl,
                    Date = a.Date
                }));
            }

            // Newest activity first, whatever source list it came from.
            return activities.OrderByDescending(a => a.Date).ToArray();
        }

        public async Task AddProduct(string name, int brandId, byte[] photo)
        {
            // The photo bytes go inside the JSON body with name and brand id, so no multipart
            // upload is used.
            string json = await PostAsync("products", new { product = new { name = name, brand_id = brandId, photo = photo } });
            Response response = await Deserialize<Response>(json);
            Throw(response);
        }

        /// <summary>
        /// Reviews come nested in the product, so each one is stamped with the product's Id before
        /// being returned.
        /// </summary>
        public async Task<Review[]> GetReviews (int productId)
        {
            string json = await GetAsync("products/" + productId);
            ProductResponse response = await Deserialize<ProductResponse>(json);
            Throw(response);

            // A missing product or review list yields an empty array rather than null.
            if (response.Product == null || response.Product.Reviews == null)
                return new Review[0];

            foreach (var r in response.Product.Reviews)
            {
                r.ProductId = response.Product.Id;
            }

            return response.Product.Reviews;
        }

        public async Task<NewsPost[]> GetNews()
        {
            string json = await GetAsync("news_posts");
            NewsResponse response = await Deserialize<NewsResponse>(json);
            Throw(response);
            return response.News;
        }

        public async Task<Brand[]> GetBrands()
        {
            string json = await GetAsync("brands");
            BrandsResponse response = await Deserialize<BrandsResponse>(json);
            Throw(response);
            return response.Brands;
        }

        public async Task<QualityText[]> GetQualityText()
        {
            string json = await GetAsync("quality_ratings");
            QualityTextResponse response = await Deserialize<QualityTextResponse>(json);
            Throw(response);
            return response.QualityText;
        }

        public async Task<Brand> GetBrand(int brandId) 
        {
            string json = await GetAsync("brands/" + brandId);
            BrandResponse response = await Deserialize<BrandResponse>(json);
            Throw(response);
            return response.Brand;
        }

        public async Task<Product> GetProduct(int productId) 
        {
            string json = await GetAsync("products/" + productId);
            ProductResponse response = await Deserialize<ProductResponse>(json);
            Throw(response);
            return response.Product;
        }

        /// <summary>
        /// Maps the purchase to a store product identifier before any request is made; any value
        /// other than OneYear or SixMonths throws ArgumentException and sends nothing.
        /// </summary>
        public async Task<Subscription> AddSubscription(int userId, InAppPurchase purchase)
        {
            string subscription = null;
            switch (purchase)
            {
                case InAppPurchase.OneYear:
                    subscription = "com.alsavio.welrizo.oneyear";
                    break;
                case InAppPurchase.SixMonths:
                    subscription = "com.alsavio.welrizo.sixmonths";
                    break;
                default:
                    throw new ArgumentException("Invalid purchase type!");
            }

            // The identifier is posted under subscription.purchase to the user's subscriptions,
            // and the server's Subscription record is returned.
            string json = await PostAsync("users/" + userId + "/subscriptions", new { subscription = new { purchase = subscription } });
            SubscriptionResponse response = await Deserialize<SubscriptionResponse>(json);
            Throw(response);
            return response.Subscription;
        }
    }
}
