// Stand-in for the Find WelriZo app's backend server: its in-memory data, seeded from seed.json,
// and the answers it computes (JSON names as the app's [DataMember]s spell them).
using System.Text.Json;

namespace WelriZoServer
{
	public class Category { public int Id; public string Title; public int Sort; }

	public class Brand
	{
		public int Id; public string Name, Phone, Website, StoreLocatorUrl, Image;
		public bool StoreOrFarmersMarket, OrderByOnline, OrderByPhone, ThirdPartyAvailable;
		public int? UserId; public DateTime CreatedAt;
		public bool Available => StoreOrFarmersMarket || OrderByOnline || OrderByPhone || ThirdPartyAvailable;
	}

	public class Product
	{
		public int Id; public string Name; public int BrandId, CategoryId;
		public string Quality, Image; public double Rating; public int RatingsCount;
		public bool Approved = true; public int? UserId; public DateTime CreatedAt;
	}

	public class Review { public int Id, ProductId, UserId, Rating; public string Comment; public DateTime CreatedAt; }

	public class Subscription { public string SubscriptionType; public DateTime PurchasedAt, ExpiresAt; }

	public class User
	{
		public int Id; public string Name, Email, Password, City, State, FacebookId, AvatarUrl, CoverPhotoUrl, Bio;
		public bool Private; public Subscription Subscription;
	}

	public class NewsPost { public string Title, Body, Author, Website, Picture; public DateTime CreatedAt; }

	public class QualityTexts { public int CategoryId; public string Best, Good, Avoid; }

	public class Report { public string Kind; public int TargetId, UserId; public string Subject, Message; public DateTime CreatedAt; }

	public class Store
	{
		public const int PageSize = 10;
		static readonly JsonSerializerOptions SeedJson = new JsonSerializerOptions {
			PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };

		public string LookupVersion = "1.0";
		public List<Category> Categories = new();
		public List<Brand> Brands = new();
		public List<Product> Products = new();
		public List<Review> Reviews = new();
		public List<User> Users = new();
		public List<NewsPost> NewsPosts = new();
		public List<QualityTexts> QualityTexts = new();
		public Dictionary<string, int> Sessions = new();
		public List<Report> Reports = new();
		public string UploadsDir;
		int _uploads;

		public static Store Load(string path, string uploadsDir)
		{
			var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), SeedJson);
			for (int i = 0; i < store.Categories.Count; i++)
				store.Categories[i].Sort = i;
			store.UploadsDir = uploadsDir;
			return store;
		}

		public User UserById(int id) => Users.FirstOrDefault(u => u.Id == id);
		public User UserByEmail(string email) => Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
		public Brand BrandById(int id) => Brands.FirstOrDefault(b => b.Id == id);
		public Product ProductById(int id) => Products.FirstOrDefault(p => p.Id == id);
		// A token names its user and is signed, so it stays good after a restart of the server (./run.sh starts a new one each time).
		public User UserBySession(string token)
		{
			if (token == null) return null;
			if (Sessions.TryGetValue(token, out var id)) return UserById(id);
			var parts = token.Split('-');
			return parts.Length == 3 && int.TryParse(parts[0], out id) && parts[2] == Sign(parts[0] + "-" + parts[1]) ? UserById(id) : null;
		}

		public string NewSession(User user)
		{
			var head = user.Id + "-" + Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(10)).ToLowerInvariant();
			var token = head + "-" + Sign(head);
			Sessions[token] = user.Id;
			return token;
		}

		static string Sign(string text) => Convert.ToHexString(System.Security.Cryptography.HMACSHA256.HashData(
			System.Text.Encoding.UTF8.GetBytes("WelriZoServer stand-in sessions"), System.Text.Encoding.UTF8.GetBytes(text))).ToLowerInvariant().Substring(0, 24);

		// stores an uploaded photo as a file and answers its path relative to the server (ImageCache prefixes Domain)
		public string SaveImage(string folder, byte[] data)
		{
			var ext = data.Length > 3 && data[0] == 0x89 && data[1] == 'P' ? ".png" : ".jpg";
			var name = ++_uploads + ext;
			Directory.CreateDirectory(Path.Combine(UploadsDir, folder));
			File.WriteAllBytes(Path.Combine(UploadsDir, folder, name), data);
			return "/uploads/" + folder + "/" + name;
		}

		public static int NextId<T>(List<T> list, Func<T, int> id) => list.Count == 0 ? 1 : list.Max(id) + 1;

		// ---- JSON shapes (null members are left out) ----

		public object BrandJson(Brand b) => b == null ? null : new {
			id = b.Id, name = b.Name, phone = b.Phone, website = b.Website, store_locator_url = b.StoreLocatorUrl, image = b.Image,
			store_or_farmers_market = b.StoreOrFarmersMarket, order_by_online = b.OrderByOnline, order_by_phone = b.OrderByPhone,
			third_party_available = b.ThirdPartyAvailable, created_at = b.CreatedAt };

		public object ProductJson(Product p)
		{
			var b = BrandById(p.BrandId);
			var u = p.UserId.HasValue ? UserById(p.UserId.Value) : null;
			return new {
				id = p.Id, name = p.Name, brand_id = p.BrandId, brand_name = b?.Name,
				category_id = p.CategoryId == 0 ? (int?)null : p.CategoryId,
				category_title = Categories.FirstOrDefault(c => c.Id == p.CategoryId)?.Title,
				quality = p.Quality, rating = Math.Round(p.Rating, 2), image = p.Image,
				available = b != null && b.Available, approved = p.Approved, created_at = p.CreatedAt,
				brand = BrandJson(b), // lists too: product cells show the brand's availability
				user = u != null ? UserJson(u, false) : null, // lists too: the product screen shows who added it and counts the ratings
				comments = Reviews.Where(r => r.ProductId == p.Id).OrderByDescending(r => r.CreatedAt).ThenByDescending(r => r.Id)
					.Select(r => new { id = r.Id, user_id = r.UserId, rating = r.Rating, comment = r.Comment, created_at = r.CreatedAt,
						user = UserById(r.UserId) is User ru ? UserJson(ru, false) : null }).ToArray() };
		}

		public object UserJson(User u, bool self, object activities = null) => new {
			id = u.Id, name = u.Name, email = self ? u.Email : null, city = u.City, state = u.State,
			facebook_id = self ? u.FacebookId : null, avatar_url = u.AvatarUrl, cover_photo_url = u.CoverPhotoUrl,
			bio = u.Bio, @private = u.Private,
			badges = new {
				products = Products.Count(p => p.UserId == u.Id), locations = Brands.Count(b => b.UserId == u.Id),
				reviews = Reviews.Count(r => r.UserId == u.Id), pro = u.Subscription != null && u.Subscription.ExpiresAt > DateTime.UtcNow },
			subscription = u.Subscription == null ? null : new {
				subscription_type = u.Subscription.SubscriptionType, purchased_at = u.Subscription.PurchasedAt, expires_at = u.Subscription.ExpiresAt },
			activities };

		// the user's activity (UserActivityResponse); a private user's activity is shown only to that user
		public object Activities(User u, bool visible)
		{
			if (!visible)
				return new { products = new object[0], reviews = new object[0], brands = new object[0] };
			return new {
				products = Products.Where(p => p.UserId == u.Id).Select(p => new {
					id = p.Id, name = p.Name, category_id = p.CategoryId == 0 ? (int?)null : p.CategoryId,
					rating = p.RatingsCount == 0 ? (int?)null : (int)Math.Round(p.Rating), image = p.Image, created_at = p.CreatedAt }).ToArray(),
				reviews = Reviews.Where(r => r.UserId == u.Id).Select(r => {
					var p = ProductById(r.ProductId);
					return new { id = r.Id, name = p?.Name, category_id = p == null || p.CategoryId == 0 ? (int?)null : p.CategoryId,
						rating = r.Rating, review = r.Comment, image = p?.Image, created_at = r.CreatedAt,
						ratable_type = "Product", ratable_id = r.ProductId };
				}).ToArray(),
				brands = Brands.Where(b => b.UserId == u.Id).Select(b => new { id = b.Id, name = b.Name, image = b.Image, created_at = b.CreatedAt }).ToArray() };
		}

		// GET search: q[name_cont], q[filter], q[quality_rating_name_eq], q[category_id_eq], sort, sub_filter, page
		public object Search(IQueryCollection q)
		{
			var text = ((string)q["q[name_cont]"] ?? "").Trim();
			var kinds = ((string)q["q[filter]"] ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
				.Select(k => k.ToLowerInvariant()).Where(k => k is "product" or "brand" or "category" or "user").ToHashSet();
			bool Wants(string kind) => kinds.Count == 0 || kinds.Contains(kind);
			string quality = q["q[quality_rating_name_eq]"];
			int? category = int.TryParse(q["q[category_id_eq]"], out var c) ? c : null;
			int page = int.TryParse(q["page"], out var pg) && pg > 1 ? pg : 1;
			Func<Brand, bool> available = (string)q["sub_filter"] switch {
				"store_or_farmers_market" => b => b.StoreOrFarmersMarket,
				"order_by_online" => b => b.OrderByOnline || b.ThirdPartyAvailable,
				"order_by_phone" => b => b.OrderByPhone,
				"third_party_available" => b => b.ThirdPartyAvailable,
				_ => b => true };
			bool Match(string name) => text.Length == 0 || (name ?? "").Contains(text, StringComparison.OrdinalIgnoreCase);

			var products = Wants("product") ? Products.Where(p => p.Approved && Match(p.Name)
				&& (category == null || p.CategoryId == category)
				&& (string.IsNullOrEmpty(quality) || string.Equals(p.Quality, quality, StringComparison.OrdinalIgnoreCase))
				&& BrandById(p.BrandId) is Brand b && available(b)) : Enumerable.Empty<Product>();
			products = (string)q["sort"] switch {
				"quality" => products.OrderBy(p => p.Quality switch { "Best" => 0, "Good" => 1, "Avoid" => 2, _ => 3 }).ThenBy(p => p.Name),
				"rating" => products.OrderByDescending(p => p.Rating).ThenBy(p => p.Name),
				_ => products.OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase) };
			var brands = Wants("brand") ? Brands.Where(b => Match(b.Name) && available(b)
				&& (category == null || Products.Any(p => p.Approved && p.BrandId == b.Id && p.CategoryId == category))) : Enumerable.Empty<Brand>();
			var categories = Wants("category") && category == null ? Categories.Where(x => Match(x.Title)) : Enumerable.Empty<Category>();
			var users = Wants("user") && category == null ? Users.Where(u => !u.Private && Match(u.Name)) : Enumerable.Empty<User>();

			var pl = products.ToList();
			var bl = brands.OrderBy(b => b.Name, StringComparer.OrdinalIgnoreCase).ToList();
			var cl = categories.OrderBy(x => x.Title, StringComparer.OrdinalIgnoreCase).ToList();
			var ul = users.OrderBy(u => u.Name, StringComparer.OrdinalIgnoreCase).ToList();
			IEnumerable<T> Page<T>(List<T> l) => l.Skip((page - 1) * PageSize).Take(PageSize);
			int Pages<T>(List<T> l) => (l.Count + PageSize - 1) / PageSize;
			return new {
				categories = Page(cl).Select(x => new { id = x.Id, title = x.Title, sort = x.Sort }).ToArray(),
				products = Page(pl).Select(p => ProductJson(p)).ToArray(),
				brands = Page(bl).Select(BrandJson).ToArray(),
				users = Page(ul).Select(u => UserJson(u, false)).ToArray(),
				pages = new { categories = Pages(cl), products = Pages(pl), brands = Pages(bl), users = Pages(ul) } };
		}
	}
}
