using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using Xunit;

namespace WelriZo.Tests
{
	// Each test drives one family of web calls through the view models (or WelriZoWebService) against the stand-in server.
	public class WebServiceTests : ServerTest
	{
		[Fact]
		public async Task SignIn_RightAndWrongPassword_SessionAndPasswordReset()
		{
			var wrong = await Assert.ThrowsAsync<Exception>(() => SignIn("anna@example.com", "not-her-password"));
			Assert.Equal("Invalid email or password.", wrong.Message);
			Assert.Null(Login.User);

			var user = await SignIn("anna@example.com", "password1");
			Assert.Equal("Anna Baker", user.Name);
			Assert.False(string.IsNullOrEmpty(user.Session));
			Assert.Same(user, Settings.User);
			Assert.False(user.HasSubscription);

			// a later start validates the stored session; a stale one is refused
			ServiceContainer.Register<IWebService>(new WelriZo.Core.API.WelriZoWebService { Domain = Domain });
			var restarted = new LoginViewModel();
			Assert.Equal(StartupBehavior.ValidateSession, restarted.StartupBehavior);
			await restarted.ValidateSession();
			Assert.Equal("anna@example.com", restarted.User.Email);
			Settings.User.Session = "stale";
			await Assert.ThrowsAsync<Exception>(() => new LoginViewModel().ValidateSession());

			var reset = await Assert.ThrowsAsync<Exception>(() => Login.ResetPassword("nobody@example.com"));
			Assert.Equal("No account was found with that email address.", reset.Message);
			await Login.ResetPassword("ben@example.com");
		}

		[Fact]
		public async Task FacebookSignIn_FindsOrCreatesTheUser()
		{
			Facebook.Profile = new User { Email = "erin@example.com", FacebookId = "100005", Name = "Erin" };
			await Login.LoginWithFacebook();
			Assert.Equal(5, Login.User.Id);

			Facebook.Profile = new User { Email = "gia@example.com", FacebookId = "200042", Name = "Gia Hill", City = "Reno" };
			await Login.LoginWithFacebook();
			Assert.Equal("Gia Hill", Login.User.Name);
			Assert.Equal("Reno", Login.User.City);
			Assert.NotNull(Login.User.Session);
		}

		[Fact]
		public async Task Search_PagesFiltersSortAndAvailability()
		{
			var search = new SearchViewModel { SearchText = "a", Filter = Filter.Product };
			await search.Search();
			Assert.Equal(10, search.Results.Products.Length);
			Assert.Empty(search.Results.Brands);
			Assert.Equal(5, search.Results.Pages.Products);
			Assert.True(search.HasMoreProducts);
			await search.LoadMore();
			Assert.Equal(20, search.Results.Products.Select(p => p.Id).Distinct().Count());
			var names = search.Results.Products.Select(p => p.Name).ToList();
			Assert.Equal(names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase), names);

			search.Filter = Filter.All;
			search.SearchText = "milk";
			search.Quality = Quality.Best;
			search.Sort = Sort.Rating;
			await search.Search();
			Assert.Equal(new[] { "Raw Whole Milk", "Raw Milk Kefir" }, search.Results.Products.Select(p => p.Name));
			Assert.Equal("Milk", search.Results.Categories.Single().Name);

			search.Clear();
			search.Category = new Category { Id = 23, Name = "Milk" };
			search.Availability = Availability.Phone;
			await search.Search();
			Assert.Equal(new[] { "Raw Whole Milk" }, search.Results.Products.Select(p => p.Name));
			Assert.Equal(new[] { "Green Pastures Dairy" }, search.Results.Brands.Select(b => b.Name));

			search.Clear();
			search.Category = null;
			search.Availability = Availability.None;
			search.SearchText = "a";
			search.Filter = Filter.User | Filter.Brand;
			await search.Search();
			Assert.Empty(search.Results.Products);
			Assert.Contains(search.Results.Users, u => u.Name == "Anna Baker");
			Assert.DoesNotContain(search.Results.Users, u => u.Name == "Carla Diaz");   // private
			Assert.Contains(search.Results.Brands, b => b.Name == "Old Mill Bakery");

			search.Filter = Filter.All;
			search.SearchText = "Butter & Ghee";   // not "Butter" (Cultured Raw Butter)
			await search.Search();
			Assert.Equal(3, search.Results.Categories.Single().Id);
			Assert.Empty(search.Results.Products);
		}

		[Fact]
		public async Task AddBrand_StoresItAndItsPhoto()
		{
			var brands = new BrandViewModel { BrandName = "Tidewater Oysters", Phone = "555-0199", Availability = Availability.Online };
			Assert.Null(await brands.Add());
			Assert.Equal("You need to sign in or sign up before continuing.", Toasts.Shown.Single());

			await SignIn("dev@example.com", "password4");
			brands.Photo = Photo(7);
			var brand = await brands.Add();
			Assert.True(brand.IsAvailableOnline);
			Assert.StartsWith("/uploads/", brand.PhotoUrl);
			Assert.Equal(brands.Photo, await new HttpClient().GetByteArrayAsync(Domain + brand.PhotoUrl));
			await brands.LoadBrands();
			Assert.Contains(brands.Brands, b => b.Id == brand.Id && b.Phone == "555-0199");

			Assert.Null(await brands.Add());
			Assert.Equal("Name has already been taken.", Toasts.Shown.Last());
		}

		[Fact]
		public async Task CreateAndUpdateUser()
		{
			var users = new UserViewModel { Email = "anna@example.com", Name = "Anna Two", Password = "secret123", Confirm = "secret123" };
			var taken = await Assert.ThrowsAsync<Exception>(() => users.CreateUser());
			Assert.Equal("Email has already been taken.", taken.Message);

			users.Email = "hal@example.com";
			users.Confirm = "secret124";
			var mismatch = await Assert.ThrowsAsync<Exception>(() => users.CreateUser());
			Assert.Equal("Password confirmation doesn't match Password.", mismatch.Message);

			users.Confirm = "secret123";
			users.ProfilePhoto = Photo(1);
			await users.CreateUser();
			Assert.Equal("Anna Two", users.User.Name);
			Assert.StartsWith("/uploads/", users.User.ThumbnailUrl);

			await SignIn("hal@example.com", "secret123");
			users.User = Login.User;
			users.Clear();
			users.Name = "Hal Ives";
			users.City = "Ogden";
			users.CoverPhoto = Photo(2);
			await users.UpdateUser();
			Assert.Equal("Hal Ives", users.User.Name);
			Assert.Equal("Ogden", users.User.City);
			Assert.NotNull(users.User.CoverPhotoUrl);

			await users.UpdateBio("Fermenting everything.");
			await users.UpdatePrivacy(true);
			var me = await Service.ValidateSession(users.User.Id);
			Assert.Equal("Fermenting everything.", me.Bio);
			Assert.True(me.Private);
		}

		[Fact]
		public async Task RateProduct_UpdatesRatingAndReviews()
		{
			await SignIn("ben@example.com", "password2");
			var products = new ProductViewModel();
			ServiceContainer.Register(products);
			await products.LoadProduct(46);
			await products.LoadReviews();
			Assert.Equal(4.2f, products.Product.Rating, 3);

			var rate = new RateProductViewModel { Product = products.Product, Rating = 1, Review = "Too sour for me." };
			await rate.Rate();
			Assert.Equal("Too sour for me.", products.Reviews.First().Text);

			Assert.Equal(3.4f, (await Service.GetProduct(46)).Rating, 3);   // (4.2 * 3 ratings + 1) / 4
			var reviews = await Service.GetReviews(46);
			Assert.Equal("Too sour for me.", reviews.First().Text);
			Assert.Equal("Ben Carter", reviews.First().User.Name);
		}

		[Fact]
		public async Task AddProduct_ShowsInTheUsersActivity()
		{
			var user = await SignIn("frank@example.com", "password6");
			var products = new ProductViewModel { Name = "Raw Goat Milk", Brand = new Brand { Id = 1 }, Photo = Photo(3) };
			await products.AddProduct();

			var users = new UserViewModel { User = new User { Id = 1 } };
			await users.GetActivity();   // another user's activity
			Assert.Contains(users.Activity, a => a.Type == ActivityType.AddBrand && a.Name == "Wild Harvest Farm");
			Assert.Contains(users.Activity, a => a.Type == ActivityType.ReviewProduct && a.ProductId == 1 && a.Review != null);

			users.User = user;
			await users.GetActivity();
			var added = users.Activity.First();
			Assert.Equal(ActivityType.AddProduct, added.Type);
			Assert.Equal("Raw Goat Milk", added.Name);
			Assert.StartsWith("/uploads/", added.PhotoUrl);

			users.User = new User { Id = 3 };   // private: nothing to see
			await users.GetActivity();
			Assert.Empty(users.Activity);
		}

		[Fact]
		public async Task Subscription_IsCreatedByThePostAndShownOnTheUser()
		{
			await Assert.ThrowsAsync<Exception>(() => Service.AddSubscription(4, InAppPurchase.OneYear));
			var user = await SignIn("dev@example.com", "password4");
			Assert.False(user.HasSubscription);

			await Login.AddSubscription(InAppPurchase.SixMonths);
			Assert.True(Login.User.HasSubscription);
			Assert.Equal("com.alsavio.welrizo.sixmonths", Login.User.SubscriptionType);
			Assert.InRange(Login.User.Subscription.ExpirationDate, DateTime.UtcNow.AddMonths(6).AddMinutes(-5), DateTime.UtcNow.AddMonths(6).AddMinutes(5));

			var validated = await Service.ValidateSession(user.Id);
			Assert.True(validated.HasSubscription && validated.Badges.Pro);
		}

		[Fact]
		public async Task FlagsAndFeedback()
		{
			var flag = new FlagViewModel { ProductId = 47, Message = "Wrong brand." };
			await flag.FlagProduct();
			Assert.Equal("You need to sign in or sign up before continuing.", Toasts.Shown.Last());

			await SignIn("ben@example.com", "password2");
			await flag.FlagProduct();
			flag.BrandId = 11;
			await flag.FlagBrand();
			flag.ProductId = 999;
			await flag.FlagProduct();
			var feedback = new FeedbackViewModel { Subject = "Hello", Message = "Great app." };
			await feedback.SendFeedback();
			Assert.Equal(new[] { "Submitted for review.", "Thank you for your comments.", "Product not found.", "Thank you for your feedback!" }, Toasts.Shown.Skip(1));
		}

		[Fact]
		public async Task Reading_CategoriesNewsQualityTextsBrand()
		{
			var products = new ProductViewModel();
			await products.LoadCategories();
			Assert.Equal(30, products.Categories.Length);
			Assert.Equal(29, products.Categories.Last().Sort);   // from the server, not the backup list

			products.QualityCategoryId = 23;
			await products.LoadAllQualityText();
			Assert.Equal(90, products.Qualities.Length);
			Assert.Equal("Raw, whole milk from grass-fed cows.", products.BestQualityText.Value);
			Assert.Contains("Ultra-pasteurized", products.AvoidQualityText.Value);

			var news = new NewsViewModel();
			await news.LoadNews();
			Assert.Equal(5, news.News.Length);
			Assert.Equal("Bone Broth Basics", news.News[0].Title);

			var brands = new BrandViewModel();
			await brands.LoadBrand(4);
			await brands.LoadProducts();
			Assert.Equal("(540) 555-0104", brands.Brand.Phone);
			Assert.Equal(Availability.Online | Availability.Phone, brands.Brand.Availability);
			Assert.Contains(brands.Products, p => p.Name == "Nitrate-free Bacon" && p.Quality == Quality.Best);
			Assert.All(brands.Products, p => Assert.Equal(4, p.BrandId));
		}

		[Fact]
		public async Task ITunesLookup_ThroughTheProxy()
		{
			var previous = HttpClient.DefaultProxy;
			HttpClient.DefaultProxy = new WebProxy(Domain);
			try {
				Assert.False(await new iTunesServer().IsUpdateAvailable("1.0", "123"));
				Environment.SetEnvironmentVariable("WELRIZO_LOOKUP_VERSION", "1.1");
				Assert.True(await new iTunesServer().IsUpdateAvailable("1.0", "123"));
			} finally {
				Environment.SetEnvironmentVariable("WELRIZO_LOOKUP_VERSION", null);
				HttpClient.DefaultProxy = previous;
			}
		}
	}
}
