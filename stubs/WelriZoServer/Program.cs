// Stand-in for the Find WelriZo app's backend server (https://beta.service.example/api/...) and for the
// iTunes lookup (http://itunes.apple.com/lookup), which can't be had here. It serves exactly the calls of
// src/WelriZo.Core/API/WelriZoWebService.cs and src/WelriZo.Core/Data/iTunesServer.cs
// from in-memory data seeded from seed.json, plus the photos it stores. It listens on 127.0.0.1 only; the app
// reaches it through http_proxy and https_proxy=http://127.0.0.1:PORT (Kestrel serves absolute-form targets by
// their path; a CONNECT is tunnelled to its TLS endpoint, whose self-signed certificate for beta.service.example
// it writes to the file named by WELRIZO_SERVER_CERT, which the iOS stand-in trusts).
//   dotnet run --project stubs/WelriZoServer -- [--port N] [--quiet]
using System.Buffers;
using System.IO.Pipelines;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Connections;

namespace WelriZoServer
{
	/// <summary>
	/// Main reads --port and --quiet, then Start builds the whole server and hands back the running
	/// app. Start loads a Store from seed.json, with a fresh uploads folder under the temp
	/// directory that is deleted on stop or process exit. It opens two loopback listeners. On the
	/// plain one, Tunnel answers a CONNECT and pipes the bytes to the TLS listener on a free port;
	/// any other request goes on to normal handling. The captured tlsPort is set only after
	/// StartAsync returns, and the tunnel lambda reads it when a connection arrives. A middleware
	/// turns an exception thrown before the response starts into a 500 JSON error, and it logs each
	/// request with auth_token masked. Routes maps the /api handlers. Each handler reads its body
	/// first, then works on the Store inside lock(s). The signed-in user comes from the auth_token
	/// query value. A failed check returns JSON with success false: status 422 by default, or 401,
	/// 403 or 404.
	/// </summary>
	public static class Program
	{
		static readonly JsonSerializerOptions Json = new JsonSerializerOptions {
			DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull };

		public static void Main(string[] args)
		{
			int port = 5080; bool log = true;
			for (int i = 0; i < args.Length; i++) {
				string next = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i]) {
				case "--port": port = int.Parse(next); i++; break;
				case "--quiet": log = false; break;
				}
			}
			var app = Start(port, log);
			Console.WriteLine("WelriZoServer (stand-in backend) listening on " + app.Urls.First(u => u.StartsWith("http:")));
			app.WaitForShutdown();
		}

		/// <summary>Starts the server on 127.0.0.1:port (0: any free port, see app.Urls: the http one) and answers it, started.</summary>
		public static WebApplication Start(int port, bool log = false)
		{
			var uploadsDir = Path.Combine(Path.GetTempPath(), "welrizo-server", Guid.NewGuid().ToString("N"));
			var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"), uploadsDir);

			var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.ClearProviders();
			var file = Environment.GetEnvironmentVariable("WELRIZO_SERVER_CERT");
			if (!string.IsNullOrEmpty(file))
				File.WriteAllBytes(file, Cert.Export(X509ContentType.Cert));
			int tlsPort = 0;
			builder.WebHost.ConfigureKestrel(k => {
				k.Listen(IPAddress.Loopback, port, l => l.Use(next => c => Tunnel(c, next, tlsPort)));
				k.Listen(IPAddress.Loopback, 0, l => l.UseHttps(Cert));
			});
			builder.Services.AddSingleton(store);
			var app = builder.Build();
			// its uploads folder is removed when the server stops or the process ends (tests)
			void Remove() { try { if (Directory.Exists(uploadsDir)) Directory.Delete(uploadsDir, true); } catch (IOException) { } }
			app.Lifetime.ApplicationStopped.Register(Remove);
			AppDomain.CurrentDomain.ProcessExit += (_, _) => Remove();

			app.Use(async (ctx, next) => {
				try {
					await next();
				} catch (Exception ex) when (!ctx.Response.HasStarted) {
					ctx.Response.StatusCode = 500;
					await ctx.Response.WriteAsJsonAsync(new { success = false, message = ex.Message });
				}
				if (log)
					Console.WriteLine("{0} {1}{2} -> {3}", ctx.Request.Method, ctx.Request.Path,
						System.Text.RegularExpressions.Regex.Replace(ctx.Request.QueryString.Value ?? "", "auth_token=[^&]*", "auth_token=***"), ctx.Response.StatusCode);
			});
			Routes(app, store);
			app.StartAsync().GetAwaiter().GetResult();
			tlsPort = new Uri(app.Urls.First(u => u.StartsWith("https:"))).Port;
			return app;
		}

		// A self-signed certificate for the backend's host, made once a process; each start writes it (without its key)
		// where WELRIZO_SERVER_CERT names.
		static readonly X509Certificate2 Cert = Certificate();
		static X509Certificate2 Certificate()
		{
			using var key = RSA.Create(2048);
			var request = new CertificateRequest("CN=beta.service.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			var names = new SubjectAlternativeNameBuilder();
			names.AddDnsName("beta.service.example");
			request.CertificateExtensions.Add(names.Build());
			using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
			return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
		}

		// The proxy's CONNECT: answers it and relays the connection to the TLS endpoint; any other request is served here.
		static async Task Tunnel(ConnectionContext c, ConnectionDelegate next, int tlsPort)
		{
			var read = await c.Transport.Input.ReadAsync();
			var head = Encoding.ASCII.GetString(read.Buffer.Slice(0, Math.Min(read.Buffer.Length, 4096)).ToArray());
			int end = head.IndexOf("\r\n\r\n");
			if (!head.StartsWith("CONNECT ") || end < 0) {
				c.Transport.Input.AdvanceTo(read.Buffer.Start);
				await next(c);
				return;
			}
			c.Transport.Input.AdvanceTo(read.Buffer.GetPosition(end + 4));
			await c.Transport.Output.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
			using var tls = new System.Net.Sockets.TcpClient();
			await tls.ConnectAsync(IPAddress.Loopback, tlsPort);
			var stream = tls.GetStream();
			await Task.WhenAny(c.Transport.Input.CopyToAsync(stream), stream.CopyToAsync(c.Transport.Output));
		}

		static IResult Ok(object o) => Results.Json(o, Json);
		static IResult Fail(string message, int status = 422) => Results.Json(new { success = false, message }, Json, statusCode: status);
		static IResult SignInFail(string error) => Results.Json(new { success = false, errors = new[] { error } }, Json, statusCode: 401);

		static async Task<JsonObject> Body(HttpContext c)
		{
			var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
			try { return JsonNode.Parse(text) as JsonObject ?? new JsonObject(); } catch (JsonException) { return new JsonObject(); }
		}
		static JsonObject Obj(JsonObject o, string key) => o?[key] as JsonObject;
		static bool Has(JsonObject o, string key) => o != null && o.TryGetPropertyValue(key, out var v) && v != null;
		static string Str(JsonObject o, string key) => !Has(o, key) ? null : o[key].GetValueKind() == JsonValueKind.String ? o[key].GetValue<string>() : o[key].ToJsonString();
		static int? Int(JsonObject o, string key) => int.TryParse(Str(o, key), out var i) ? i : null;
		static bool? Bool(JsonObject o, string key) => Has(o, key) ? o[key].GetValueKind() switch {
			JsonValueKind.True => true, JsonValueKind.False => false, _ => bool.TryParse(Str(o, key), out var b) ? b : null } : null;
		static byte[] Bytes(JsonObject o, string key) { try { return string.IsNullOrEmpty(Str(o, key)) ? null : Convert.FromBase64String(Str(o, key)); } catch (FormatException) { return null; } }

		const string SignInFirst = "You need to sign in or sign up before continuing.";
		static User Me(Store s, HttpContext c) => s.UserBySession(c.Request.Query["auth_token"]);

		static void Routes(WebApplication app, Store s)
		{
			var api = app.MapGroup("/api");

			// ---- accounts ----
			api.MapPost("password/reset", async (HttpContext c) => {
				var email = Str(await Body(c), "email");
				lock (s) {
					if (string.IsNullOrWhiteSpace(email)) return Fail("Email can't be blank.");
					if (s.UserByEmail(email) == null) return Fail("No account was found with that email address.", 404);
					return Ok(new { success = true, message = "Instructions to reset your password have been emailed to you." });
				}
			});

			api.MapPost("users/sign_in", async (HttpContext c) => {
				var body = await Body(c);
				string email = Str(body, "email"), password = Str(body, "password"), facebookId = Str(body, "facebook_id");
				lock (s) {
					User user;
					if (!string.IsNullOrEmpty(facebookId)) {
						user = s.Users.FirstOrDefault(u => u.FacebookId == facebookId) ?? (string.IsNullOrEmpty(email) ? null : s.UserByEmail(email));
						if (user == null) {
							var fb = Obj(body, "user");
							if (string.IsNullOrWhiteSpace(email)) return SignInFail("Facebook did not share an email address.");
							user = new User { Id = Store.NextId(s.Users, u => u.Id), Email = email.Trim(), Name = Str(fb, "name") ?? email.Trim(),
								City = Str(fb, "city"), State = Str(fb, "state") };
							s.Users.Add(user);
						}
						user.FacebookId = facebookId;
					} else {
						user = s.UserByEmail(email);
						if (user == null || string.IsNullOrEmpty(password) || user.Password != password)
							return SignInFail("Invalid email or password.");
					}
					return Ok(new { success = true, authentication_token = s.NewSession(user), user = s.UserJson(user, true) });
				}
			});

			api.MapPost("users", async (HttpContext c) => {
				var u = Obj(await Body(c), "user");
				string email = Str(u, "email")?.Trim(), password = Str(u, "password");
				lock (s) {
					if (string.IsNullOrEmpty(email) || !email.Contains('@')) return Fail("Email is invalid.");
					if (s.UserByEmail(email) != null) return Fail("Email has already been taken.");
					if (string.IsNullOrWhiteSpace(Str(u, "name"))) return Fail("Name can't be blank.");
					if (password == null || password.Length < 8) return Fail("Password is too short (minimum is 8 characters).");
					if (password != Str(u, "password_confirmation")) return Fail("Password confirmation doesn't match Password.");
					var user = new User { Id = Store.NextId(s.Users, x => x.Id), Email = email, Name = Str(u, "name").Trim(), Password = password,
						City = Str(u, "city"), State = Str(u, "state") };
					if (Bytes(u, "avatar_data") is byte[] avatar) user.AvatarUrl = s.SaveImage("users", avatar);
					if (Bytes(u, "cover_photo_data") is byte[] cover) user.CoverPhotoUrl = s.SaveImage("users", cover);
					s.Users.Add(user);
					return Ok(new { success = true, authentication_token = s.NewSession(user), user = s.UserJson(user, true) });
				}
			});

			api.MapGet("users/{id:int}", (HttpContext c, int id) => {
				lock (s) {
					var me = Me(s, c);
					if (me == null) return Fail(SignInFirst, 401);
					var user = s.UserById(id);
					if (user == null) return Fail("User not found.", 404);
					bool self = me.Id == id;
					return Ok(new { success = true, user = s.UserJson(user, self, s.Activities(user, self || !user.Private)) });
				}
			});

			api.MapPut("users/{id:int}", async (HttpContext c, int id) => {
				var u = Obj(await Body(c), "user");
				lock (s) {
					var me = Me(s, c);
					if (me == null) return Fail(SignInFirst, 401);
					if (me.Id != id) return Fail("You can only change your own profile.", 403);
					string email = Str(u, "email")?.Trim(), password = Str(u, "password");
					if (!string.IsNullOrEmpty(email) && !string.Equals(email, me.Email, StringComparison.OrdinalIgnoreCase)) {
						if (!email.Contains('@')) return Fail("Email is invalid.");
						if (s.UserByEmail(email) != null) return Fail("Email has already been taken.");
					}
					if (!string.IsNullOrEmpty(password)) {
						if (password.Length < 8) return Fail("Password is too short (minimum is 8 characters).");
						// as Rails' confirmation validation: checked only when a confirmation is sent (Edit Profile has none)
						if (Str(u, "password_confirmation") != null && password != Str(u, "password_confirmation")) return Fail("Password confirmation doesn't match Password.");
						me.Password = password;
					}
					if (!string.IsNullOrEmpty(email)) me.Email = email;
					if (!string.IsNullOrWhiteSpace(Str(u, "name"))) me.Name = Str(u, "name").Trim();
					if (Has(u, "city")) me.City = Str(u, "city");
					if (Has(u, "state")) me.State = Str(u, "state");
					if (Has(u, "bio")) me.Bio = Str(u, "bio");
					if (Bool(u, "private") is bool priv) me.Private = priv;
					if (Bytes(u, "avatar_data") is byte[] avatar) me.AvatarUrl = s.SaveImage("users", avatar);
					if (Bytes(u, "cover_photo_data") is byte[] cover) me.CoverPhotoUrl = s.SaveImage("users", cover);
					return Ok(new { success = true, user = s.UserJson(me, true) });
				}
			});

			api.MapPost("users/{id:int}/subscriptions", async (HttpContext c, int id) => {
				var purchase = Str(Obj(await Body(c), "subscription"), "purchase");
				lock (s) {
					var me = Me(s, c);
					if (me == null) return Fail(SignInFirst, 401);
					if (me.Id != id) return Fail("You can only subscribe for yourself.", 403);
					var now = DateTime.UtcNow;
					var from = me.Subscription != null && me.Subscription.ExpiresAt > now ? me.Subscription.ExpiresAt : now;
					DateTime expires;
					if (purchase == "com.alsavio.welrizo.oneyear") expires = from.AddYears(1);
					else if (purchase == "com.alsavio.welrizo.sixmonths") expires = from.AddMonths(6);
					else return Fail("Unknown purchase.");
					me.Subscription = new Subscription { SubscriptionType = purchase, PurchasedAt = now, ExpiresAt = expires };
					return Ok(new { success = true, subscription = new { subscription_type = purchase, purchased_at = now, expires_at = expires } });
				}
			});

			// ---- the guide ----
			api.MapGet("categories", () => {
				lock (s) return Ok(new { success = true, categories = s.Categories.OrderBy(x => x.Sort).Select(x => new { id = x.Id, title = x.Title, sort = x.Sort }).ToArray() });
			});

			api.MapGet("brands", () => {
				lock (s) return Ok(new { success = true, brands = s.Brands.OrderBy(b => b.Name, StringComparer.OrdinalIgnoreCase).Select(s.BrandJson).ToArray() });
			});

			api.MapGet("brands/{id:int}", (int id) => {
				lock (s) return s.BrandById(id) is Brand b ? Ok(new { success = true, brand = s.BrandJson(b) }) : Fail("Brand not found.", 404);
			});

			api.MapGet("brands/{id:int}/products", (int id) => {
				lock (s) {
					if (s.BrandById(id) == null) return Fail("Brand not found.", 404);
					return Ok(new { success = true, products = s.Products.Where(p => p.BrandId == id && p.Approved).OrderBy(p => p.Name).Select(p => s.ProductJson(p)).ToArray() });
				}
			});

			api.MapPost("brands", async (HttpContext c) => {
				var b = Obj(await Body(c), "brand");
				lock (s) {
					var me = Me(s, c);
					if (me == null) return Fail(SignInFirst, 401);
					var name = Str(b, "name")?.Trim();
					if (string.IsNullOrEmpty(name)) return Fail("Name can't be blank.");
					if (s.Brands.Any(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))) return Fail("Name has already been taken.");
					var brand = new Brand { Id = Store.NextId(s.Brands, x => x.Id), Name = name, Phone = Str(b, "phone"), Website = Str(b, "website"),
						StoreLocatorUrl = Str(b, "store_locator_url"), StoreOrFarmersMarket = Bool(b, "store_or_farmers_market") == true,
						OrderByOnline = Bool(b, "order_by_online") == true, OrderByPhone = Bool(b, "order_by_phone") == true,
						ThirdPartyAvailable = Bool(b, "third_party_available") == true, UserId = me.Id, CreatedAt = DateTime.UtcNow };
					if (Bytes(b, "image_data") is byte[] photo) brand.Image = s.SaveImage("brands", photo);
					s.Brands.Add(brand);
					return Ok(new { success = true, brand = s.BrandJson(brand) });
				}
			});

			api.MapGet("search", (HttpContext c) => {
				lock (s) return Ok(new { success = true, results = s.Search(c.Request.Query) });
			});

			api.MapGet("products/{id:int}", (int id) => {
				lock (s) return s.ProductById(id) is Product p ? Ok(new { success = true, product = s.ProductJson(p) }) : Fail("Product not found.", 404);
			});

			api.MapPost("products", async (HttpContext c) => {
				var p = Obj(await Body(c), "product");
				lock (s) {
					var me = Me(s, c);
					if (me == null) return Fail(SignInFirst, 401);
					var name = Str(p, "name")?.Trim();
					var brand = Int(p, "brand_id") is int bid ? s.BrandById(bid) : null;
					if (string.IsNullOrEmpty(name)) return Fail("Name can't be blank.");
					if (brand == null) return Fail("Brand can't be blank.");
					if (s.Products.Any(x => x.BrandId == brand.Id && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)))
						return Fail("This product has already been added.");
					var product = new Product { Id = Store.NextId(s.Products, x => x.Id), Name = name, BrandId = brand.Id, Approved = false,
						UserId = me.Id, CreatedAt = DateTime.UtcNow };
					if (Bytes(p, "photo") is byte[] photo) product.Image = s.SaveImage("products", photo);
					s.Products.Add(product);
					return Ok(new { success = true, product = s.ProductJson(product) });
				}
			});

			api.MapPost("product/{id:int}/ratings", async (HttpContext c, int id) => {
				var r = Obj(await Body(c), "rating");
				lock (s) {
					var me = Me(s, c);
					if (me == null) return Fail(SignInFirst, 401);
					var product = s.ProductById(id);
					if (product == null) return Fail("Product not found.", 404);
					var rating = Int(r, "rating");
					if (rating is not (>= 1 and <= 5)) return Fail("Rating must be between 1 and 5.");
					var comment = string.IsNullOrWhiteSpace(Str(r, "review")) ? null : Str(r, "review").Trim();
					var review = s.Reviews.FirstOrDefault(x => x.UserId == me.Id && x.ProductId == id);
					if (review != null) {   // a user's new rating of a product replaces the old one
						int n = Math.Max(product.RatingsCount, 1);
						product.Rating = (product.Rating * n - review.Rating + rating.Value) / n;
					} else {
						review = new Review { Id = Store.NextId(s.Reviews, x => x.Id), ProductId = id, UserId = me.Id };
						s.Reviews.Add(review);
						product.Rating = (product.Rating * product.RatingsCount + rating.Value) / (product.RatingsCount + 1);
						product.RatingsCount++;
					}
					review.Rating = rating.Value; review.Comment = comment; review.CreatedAt = DateTime.UtcNow;
					return Ok(new { success = true, product = s.ProductJson(product) });
				}
			});

			// ---- reports ----
			IResult Flag(HttpContext c, string kind, int id, string message, bool exists)
			{
				var me = Me(s, c);
				if (me == null) return Fail(SignInFirst, 401);
				if (!exists) return Fail(kind + " not found.", 404);
				if (string.IsNullOrWhiteSpace(message)) return Fail("Message can't be blank.");
				s.Reports.Add(new Report { Kind = kind, TargetId = id, UserId = me.Id, Message = message, CreatedAt = DateTime.UtcNow });
				return Ok(new { success = true });
			}
			api.MapPost("product/{id:int}/flags", async (HttpContext c, int id) => {
				var m = Str(Obj(await Body(c), "report"), "message");
				lock (s) return Flag(c, "Product", id, m, s.ProductById(id) != null);
			});
			api.MapPost("brand/{id:int}/flags", async (HttpContext c, int id) => {
				var m = Str(Obj(await Body(c), "report"), "message");
				lock (s) return Flag(c, "Brand", id, m, s.BrandById(id) != null);
			});
			api.MapPost("feedback", async (HttpContext c) => {
				var body = await Body(c);
				lock (s) {
					var me = Me(s, c);
					if (me == null) return Fail(SignInFirst, 401);
					if (string.IsNullOrWhiteSpace(Str(body, "subject"))) return Fail("Subject can't be blank.");
					if (string.IsNullOrWhiteSpace(Str(body, "message"))) return Fail("Message can't be blank.");
					s.Reports.Add(new Report { Kind = "Feedback", UserId = me.Id, Subject = Str(body, "subject"), Message = Str(body, "message"), CreatedAt = DateTime.UtcNow });
					return Ok(new { success = true });
				}
			});

			// ---- reading ----
			api.MapGet("news_posts", () => {
				lock (s) return Ok(new { success = true, news_posts = s.NewsPosts.OrderByDescending(n => n.CreatedAt).Select(n => new {
					title = n.Title, body = n.Body, author = n.Author, website = n.Website, picture = n.Picture, created_at = n.CreatedAt }).ToArray() });
			});

			api.MapGet("quality_ratings", () => {
				lock (s) return Ok(new { success = true, quality_ratings = s.QualityTexts.SelectMany(q => new[] {
					new { category_id = q.CategoryId, name = "Best", value = q.Best },
					new { category_id = q.CategoryId, name = "Good", value = q.Good },
					new { category_id = q.CategoryId, name = "Avoid", value = q.Avoid } }).ToArray() });
			});

			// ---- the iTunes lookup and stored photos ----
			app.MapGet("/lookup", (HttpContext c) => {
				var version = Environment.GetEnvironmentVariable("WELRIZO_LOOKUP_VERSION");
				lock (s) version = string.IsNullOrEmpty(version) ? s.LookupVersion : version;
				return Ok(new { resultCount = 1, results = new[] { new { trackId = (string)c.Request.Query["id"], version } } });
			});

			app.MapGet("/uploads/{**path}", (string path) => {
				var file = Path.GetFullPath(Path.Combine(s.UploadsDir, path ?? ""));
				if (!file.StartsWith(s.UploadsDir + Path.DirectorySeparatorChar) || !File.Exists(file)) return Results.NotFound();
				return Results.File(file, file.EndsWith(".png") ? "image/png" : "image/jpeg");
			});

			app.MapFallback(() => Fail("Not found.", 404));
		}
	}
}
