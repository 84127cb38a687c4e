/*
 * Serves a fixed in-memory catalog of categories, brands, products, users, activity, reviews and
 * news through the IWebService methods, so callers get data without any network. The constructor
 * builds every collection and then fills each product's CategoryName from the category table, so
 * every product must reference an existing category Id. Every method except GetCategories first
 * awaits SleepTask from the FakeService base and then reads these collections. Arrays are handed
 * out by reference, and CreateUser writes into the first stored user, so changes made by callers
 * or by that method stay visible to later calls on the same instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;

namespace WelriZo.Core.Data
{
    /// <summary>
    /// Implements IWebService on top of FakeService, whose SleepTask each call awaits. One instance
    /// holds all data for its lifetime, and a new instance starts again from the seeded values with
    /// fresh user session strings.
    /// </summary>
    public class FakeWebService : FakeService, IWebService
    {
        /// <summary>
        /// Category table. Product CategoryId values are looked up here by the constructor, and
        /// Search matches category names against the search text.
        /// </summary>
        private readonly Category[] _categories;
        /// <summary>
        /// Brand table, searched by name in Search and by Id in GetBrand. Products copy the brand
        /// name into BrandName rather than pointing at these objects.
        /// </summary>
        private readonly Brand[]    _brands;
        /// <summary>
        /// Product table. The initializers leave CategoryName unset, and the loop at the end of the
        /// constructor fills it.
        /// </summary>
        private readonly Product[]  _products;
        /// <summary>
        /// Users. The first entry is what Login and CreateUser return.
        /// </summary>
        private readonly User[]     _users;
        /// <summary>
        /// Activity lists keyed by user Id. GetUserActivity returns null for any Id without an
        /// entry.
        /// </summary>
        private readonly Dictionary<int, UserActivity[]> _userActivity;
        /// <summary>
        /// Reviews keyed by product Id. The User on each review is a separate object that carries
        /// only a name, not an entry from _users.
        /// </summary>
        private readonly Dictionary<int, Review[]>       _reviews;
        /// <summary>
        /// News posts, which GetNews returns as they are.
        /// </summary>
        private readonly NewsPost[] _news;

        public string Domain { get; set; }
        public string Session { get; set; }
        
        /// <summary>
        /// Seeds every collection in declaration order. The category table must exist before the
        /// final loop runs, because that loop searches it for each product.
        /// </summary>
        public FakeWebService()
        {
            _categories = new[]
            {
                new Category{ Id = 1, Name = "Beverages" },
                new Category{ Id = 2, Name = "Bread" },
                new Category{ Id = 3, Name = "Butter and Ghee" },
                new Category{ Id = 4, Name = "Bacon, Ham5 & Sausage" },
                new Category{ Id = 5, Name = "Aged Cheese" },
                new Category{ Id = 6, Name = "Fresh Cheese" },
                new Category{ Id = 7, Name = "Coconut" },
                new Category{ Id = 8, Name = "Fish Oils" },
                new Category{ Id = 9, Name = "Condiments" },
                new Category{ Id = 10, Name = "Cookies, Bars & Muffins" },
                new Category{ Id = 11, Name = "Crackers" },
                new Category{ Id = 12, Name = "Cream" },
                new Category{ Id = 13, Name = "Eggs" },
                new Category{ Id = 14, Name = "Fats and Oils" },
                new Category{ Id = 15, Name = "Flour and Baking Supplies" },
                new Category{ Id = 16, Name = "Fruits and Vegetables" },
                new Category{ Id = 17, Name = "Grains and Legumes" },
                new Category{ Id = 18, Name = "Ice Cream" },
                new Category{ Id = 19, Name = "Lacto-Fermentation Starters" },
                new Category{ Id = 20, Name = "Lacto-Fermented Vegetables" },
                new Category{ Id = 21, Name = "Fresh Meat" },
                new Category{ Id = 22, Name = "Processed Meat" },
                new Category{ Id = 23, Name = "Milk" },
                new Category{ Id = 24, Name = "Nuts & Seeds" },
                new Category{ Id = 25, Name = "Pemmican & Jerky" },
                new Category{ Id = 26, Name = "Salt & Spices" },
                new Category{ Id = 27, Name = "Seafood" },
                new Category{ Id = 28, Name = "Snack Foods" },
                new Category{ Id = 29, Name = "Soups & Stocks" },
                new Category{ Id = 30, Name = "Sweeteners" },
                new Category{ Id = 31, Name = "Yogurt and Kefir" } 
            };
            // The first brand leaves Availability at its default. The others set it together with
            // the contact field that matches it: a website, a phone, or none for stores.
            _brands = new[]
            {
                new Brand
                {
                    Id = 1,
                    Name = "Castle Rock Organic Farms churned cream"
                },
                new Brand
                {
                    Id = 2,
                    Name = "Food Ireland",
                    Availability = Availability.Online,
                    Website = "FoodIreland.com"
                },
                new Brand
                {
                    Id = 3,
                    Name = "PastureLand",
                    Availability = Availability.Phone,
                    Phone = "888-331-9115"
                },
                new Brand
                {
                    Id = 4,
                    Name = "Bareville Creamery",
                    Availability = Availability.Phone,
                    Phone = "717-656-4422"
                },
                new Brand
                {
                    Id = 5,
                    Name = "Copper Creek Farms",
                    Availability = Availability.Phone,
                    Phone = "765-395-7886"
                },
                new Brand
                {
                    Id = 6,
                    Name = "Stonyfield",
                    Availability = Availability.Stores
                }
            };
            // The CategoryIds used here are 3, 13, 14 and 23, and each is present in _categories.
            // An Id missing from that table would make the constructor throw.
            _products = new[]
            {
                new Product
                {
                    Id = 1,
                    Quality = Quality.Good,
                    BrandId = 1,
                    BrandName = "Castle Rock Organic Farms churned cream",
                    CategoryId = 3,
                    Name = "Anchor New Zealand Butter",
                    Rating = 3.5f
                },
                new Product
                {
                    Id = 2,
                    Quality = Quality.Good,
                    BrandId = 2,
                    BrandName = "Food Ireland",
                    CategoryId = 3,
                    Name = "Kerrygold butter",
                    Rating = 3f
                },
                new Product
                {
                    Id = 3,
                    Quality = Quality.Good,
                    BrandId = 3,
                    BrandName = "PastureLand",
                    CategoryId = 3,
                    Name = "PastureLand butter",
                    Rating = 3.75f
                },
                new Product
                {
                    Id = 4,
                    Quality = Quality.Best,
                    BrandId = 4,
                    BrandName = "Bareville Creamery",
                    CategoryId = 3,
                    Name = "Bareville Creamery raw cultured butter",
                    Rating = 4.5f
                },
                new Product
                {
                    Id = 5,
                    Quality = Quality.Best,
                    BrandId = 5,
                    BrandName = "Copper Creek Farms",
                    CategoryId = 13,
                    Name = "Copper Creek Farms fertile pastured eggs",
                    Rating = 5f
                },
                new Product
                {
                    Id = 6,
                    Quality = Quality.Best,
                    BrandId = 5,
                    BrandName = "Copper Creek Farms",
                    CategoryId = 14,
                    Name = "Copper Creek Farms lard",
                    Rating = 5f
                },
                new Product
                {
                    Id = 7,
                    Quality = Quality.Best,
                    BrandId = 6,
                    BrandName = "Stonyfield",
                    CategoryId = 23,
                    Name = "Chocolate Milk",
                    Rating = 5f
                }
            };
            // Session values come from Guid.NewGuid formatted with "N", which gives 32 hex digits
            // without hyphens. They differ on each construction.
            _users = new[]
            {
                new User
                {
                    Id = 999,
                    Name = "Chuck Norris",
                    Email = "chuck.norris@chucknorris.com",
                    City  = "Chucktown",
                    State = "KY",
                    Session = Guid.NewGuid().ToString("N")
                },
                new User
                {
                    Id = 1212,
                    Name = "Barack Obama",
                    Email = "obama@whitehouse.gov",
                    City  = "Honolulu",
                    State = "HI",
                    Session = Guid.NewGuid().ToString("N")
                }
            };
            // Only users 999 and 1212 have entries. Their ReviewProduct entries repeat the rating
            // and text of the matching reviews in _reviews.
            _userActivity = new Dictionary<int, UserActivity[]>
            {
                { 
                    999, new[]
                    {
                        new UserActivity
                        {
                            Type      = ActivityType.ReviewProduct,
                            ProductId = 1,
                            Rating    = 3,
                            Review    = "Decent butter"
                        },
                        new UserActivity
                        {
                            Type      = ActivityType.AddBrand,
                            BrandId   = 2
                        },
                        new UserActivity
                        {
                            Type      = ActivityType.AddProduct,
                            ProductId = 1
                        }
                    }
                },
                { 
                    1212, new[]
                    {
                        new UserActivity
                        {
                            Type      = ActivityType.ReviewProduct,
                            ProductId = 1,
                            Rating    = 4,
                            Review    = "Awesome butter!"
                        },
                        new UserActivity
                        {
                            Type      = ActivityType.AddBrand,
                            BrandId   = 3
                        },
                        new UserActivity
                        {
                            Type      = ActivityType.AddProduct,
                            ProductId = 4
                        }
                    }
                },
            };
            // Holds a single key, product 1, with one review from each user.
            _reviews = new Dictionary<int, Review[]>
            {
                { 
                    1, new[]
                    {
                        new Review
                        {
                            Id        = 1,
                            ProductId = 1,
                            UserId    = 999,
                            User      = new User { Name = "Chuck Norris" },
                            Rating    = 3,
                            Text      = "Decent butter"
                        },
                        new Review
                        {
                            Id        = 2,
                            ProductId = 1,
                            UserId    = 1212,
                            User      = new User { Name = "Barack Obama" },
                            Rating    = 4,
                            Text      = "Awesome butter!"
                        }
                    }
                },
            };
            // Both posts share the same text. GetNews returns this array unchanged.
            _news = new[]
            {
                new NewsPost
                {
                    Title   = "Farmhouse Beef and Stew",
                    Text    = "In the last few weeks, my family has been traveling. We packed on backpack each, left our little home in the mountains, and headed off on a 6-week tour on the trail of welrizo -- stopping",
                    Author  = "Jenny",
                    Date    = new DateTime(2013,6,3),
                    Website = "nourishedkitchen.org"
                },
                new NewsPost
                {
                    Title   = "How to Make Simple Farm-style Cheese at Home",
                    Text    = "In the last few weeks, my family has been traveling. We packed on backpack each, left our little home in the mountains, and headed off on a 6-week tour on the trail of welrizo -- stopping",
                    Author  = "Jenny",
                    Date    = new DateTime(2013,5,23),
                    Website = "nourishedkitchen.org"
                }
            };

            // Copies each product's category name from _categories. First throws
            // InvalidOperationException if a CategoryId has no match, so a bad seed fails at
            // construction rather than later.
            foreach (var product in _products)
                product.CategoryName = (from c in _categories
                                        where c.Id == product.CategoryId
                                        select c.Name).First();
        }

        /// <summary>
        /// Accepts any credentials except empty ones or ones containing "wrong" in any case, and
        /// returns the first stored user whatever the email. The email is checked before the
        /// password, so "Wrong@x" with the password "wrong" reports "Invalid username". Failures
        /// are thrown as plain Exception with a message.
        /// </summary>
        public async Task<User> Login(string email, string password)
        {
            await SleepTask();

            if (String.IsNullOrEmpty(email)
                || email.ToLower().Contains("wrong"))
                throw new Exception("Invalid username");

            if (String.IsNullOrEmpty(password)
                || password.ToLower().Contains("wrong"))
                throw new Exception("Invalid password");

            return _users.First ();
        }

        /// <summary>
        /// Checks the given object in order (null, then email, then FacebookId) and returns that
        /// same object. Nothing is looked up in _users.
        /// </summary>
        public async Task<User> LoginWithFacebook(User user)
        {
            await SleepTask();

            if (user == null)
                throw new Exception ("No user");

            if (String.IsNullOrEmpty(user.Email)
                || user.Email.ToLower().Contains("wrong"))
                throw new Exception("Invalid username");

            if (String.IsNullOrEmpty(user.FacebookId))
                throw new Exception("No facebook id");

            return user;
        }

        /// <summary>
        /// Never yields null: an unknown Id such as 5 gives a new User with only Id set to 5.
        /// </summary>
        public async Task<User> ValidateSession(int userId)
        {
            await SleepTask();

            return _users.FirstOrDefault(u => u.Id == userId) 
                ?? new User { Id = userId };
        }

        /// <summary>
        /// Does not await SleepTask, so the task is already complete when returned. The array it
        /// carries is the stored field itself.
        /// </summary>
        public Task<Category[]> GetCategories()
        {
            return Task.FromResult(_categories);
        }

        /// <summary>
        /// Throws on an email containing "used" in any case. Otherwise it copies ProfilePhoto onto
        /// the first stored user and returns that shared object, so the photo also appears on later
        /// Login results. A null user throws NullReferenceException when Email is read.
        /// </summary>
        public async Task<User> CreateUser(User user)
        {
            await SleepTask();

            if (user.Email != null
                && user.Email.ToLower().Contains("used"))
                throw new Exception("Email already used!");

            var u = _users.First ();
            u.ProfilePhoto = user.ProfilePhoto;
            return u;
        }

        /// <summary>
        /// Uses the same "used" check as CreateUser and returns the passed object unchanged.
        /// </summary>
        public async Task<User> UpdateUser(User user)
        {
            await SleepTask();

            if (user.Email != null
                && user.Email.ToLower().Contains("used"))
                throw new Exception("Email already used!");

            return user;
        }

        /// <summary>
        /// Filters products by a lowercase name substring and by category, then sorts them. The
        /// category, brand and user lists are filled only when searchText is given.
        /// </summary>
        public async Task<SearchResult> Search(int? category, string searchText,
            Filter filter = Filter.All, Quality quality = Quality.Both,
            Sort sort = Sort.Alphabetical, Availability availability = Availability.None,
            int page = 0, CancellationToken token = default(CancellationToken))
        {
            // Only SleepTask receives the token. The filtering and sorting below do not check it.
            await SleepTask(token);

            // AsQueryable over the array keeps the query deferred, so the Where and OrderBy steps
            // below run only when ToArray is called.
            var products = this._products.AsQueryable ();

            if (!String.IsNullOrEmpty (searchText)) {
                // searchText is lowered once here, and the category, brand and user filters below
                // reuse the lowered value, so every match ignores case.
                searchText = searchText.ToLower ();
                products = products.Where (p => p.Name.ToLower ().Contains (searchText));
            }

            if (category != null) {
                // Example: category 3 with no text keeps products 1 to 4.
                products = products.Where (p => p.CategoryId == category.Value);
            }

            // Example with Sort.Rating and no filters: the three products rated 5 sort by name to
            // Ids 7, 5 and 6. They are followed by 4 (4.5), 3 (3.75), 1 (3.5) and 2 (3).
            switch (sort) {
            case Sort.Quality:
                // Products with a higher underlying Quality value come first, and ties fall back
                // to name order.
                products = products.OrderByDescending (p => p.Quality).ThenBy (p => p.Name);
                break;
            case Sort.Rating:
                products = products.OrderByDescending (p => p.Rating).ThenBy (p => p.Name);
                break;
            // Any sort value not handled above falls through to name order.
            case Sort.Alphabetical: 
            default:
                products = products.OrderBy (p => p.Name);
                break;
            }

            // Without text, the three side lists are null, not empty. With "butter", products 1 to
            // 4 and category 3 match, while Brands and Users are empty arrays because no brand or
            // user name contains that word.
            return new SearchResult
            {
                Categories = String.IsNullOrEmpty(searchText)
                    ? null
                    : _categories.Where(c => c.Name.ToLower().Contains(searchText)).OrderBy(c => c.Name).ToArray(),
                Brands   = String.IsNullOrEmpty(searchText)
                    ? null
                    : _brands.Where(b => b.Name.ToLower().Contains(searchText)).OrderBy(c => c.Name).ToArray(),
                Products = products.ToArray(),
                Users    = String.IsNullOrEmpty(searchText)
                    ? null
                    : _users.Where(u => u.Name.ToLower().Contains(searchText)).OrderBy(u => u.Name).ToArray ()
            };
        }

        /// <summary>
        /// Brand 5 yields products 5 and 6. An unknown brand yields an empty array, never null.
        /// </summary>
        public async Task<Product[]> GetProductsForBrand (int brandId)
        {
            await SleepTask();

            return _products.Where(p => p.BrandId == brandId).ToArray();
        }

        /// <summary>
        /// Completes after SleepTask without storing the rating or review, so GetReviews returns
        /// the same data afterwards.
        /// </summary>
        public async Task RateProduct (int productId, int rating, string review)
        {
            await SleepTask();
        }

        /// <summary>
        /// Returns the given brand unchanged. It is not added to _brands, so GetBrands and Search
        /// do not see it.
        /// </summary>
        public async Task<Brand> AddBrand (Brand brand)
        {
            await SleepTask();

            return brand;
        }

        /// <summary>
        /// Completes after SleepTask; the subject and message are not kept.
        /// </summary>
        public async Task SendFeedback (string subject, string message)
        {
            await SleepTask();
        }

        /// <summary>
        /// Like FlagBrand below, this only awaits SleepTask, and neither the product nor the
        /// message is recorded.
        /// </summary>
        public async Task FlagProduct (int productId, string message)
        {
            await SleepTask();
        }

        public async Task FlagBrand (int brandId, string message)
        {
            await SleepTask();
        }

        /// <summary>
        /// TryGetValue leaves activities null on a miss, so callers get null for users other than
        /// 999 and 1212.
        /// </summary>
        public async Task<UserActivity[]> GetUserActivity (int userId)
        {
            await SleepTask();

            UserActivity[] activities;
            _userActivity.TryGetValue (userId, out activities);
            return activities;
        }

        /// <summary>
        /// Completes after SleepTask; the product is not added to _products.
        /// </summary>
        public async Task AddProduct (string name, int brandId, byte[] photo)
        {
            await SleepTask();
        }

        /// <summary>
        /// Only product 1 returns reviews. Other Ids give null rather than an empty array.
        /// </summary>
        public async Task<Review[]> GetReviews (int productId)
        {
            await SleepTask();
        
            Review[] reviews;
            _reviews.TryGetValue (productId, out reviews);

            return reviews;
        }

        public async Task<NewsPost[]> GetNews ()
        {
            await SleepTask();

            return _news;
        }

        /// <summary>
        /// Returns the stored array itself, so a caller that changes an element also changes what
        /// GetBrand and Search see later.
        /// </summary>
        public async Task<Brand[]> GetBrands ()
        {
            await SleepTask();

            return _brands;
        }

        /// <summary>
        /// Returns a newly allocated empty array on every call.
        /// </summary>
        public async Task<QualityText[]> GetQualityText ()
        {
            await SleepTask();

            return new QualityText[0];
        }

        /// <summary>
        /// Completes after SleepTask, and no user record changes; UpdateBio below behaves the same
        /// way for the bio.
        /// </summary>
        public async Task UpdatePrivacy (int userId, bool @private)
        {
            await SleepTask();
        }

        public async Task UpdateBio (int userId, string bio)
        {
            await SleepTask();
        }

        /// <summary>
        /// First throws InvalidOperationException for an unknown Id, unlike ValidateSession, which
        /// falls back to a new object.
        /// </summary>
        public async Task<Brand> GetBrand (int brandId)
        {
            await SleepTask();

            return _brands.First(b => b.Id == brandId);
        }

        /// <summary>
        /// As with GetBrand, an Id outside 1 to 7 throws InvalidOperationException.
        /// </summary>
        public async Task<Product> GetProduct(int productId)
        {
            await SleepTask();
            
            return _products.First (p => p.Id == productId);
        }

        /// <summary>
        /// Returns a new one-year subscription for any user and purchase. DateTime.Now is read
        /// twice in local time, so ExpirationDate is one year after a moment that can differ
        /// slightly from PurchasedDate.
        /// </summary>
        public async Task<Subscription> AddSubscription(int userId, InAppPurchase purchase)
        {
            await SleepTask();
            return new Subscription
            {
                Id = "com.alsavio.welrizo.oneyear",
                ExpirationDate = DateTime.Now.AddYears(1),
                PurchasedDate = DateTime.Now
            };
        }

        /// <summary>
        /// Completes after SleepTask; no stored user is changed.
        /// </summary>
        public async Task ResetPassword(string email)
        {
            await SleepTask();
        }
    }
}
