/*
 * Covers the product and brand screens end to end: viewing, rating and reviewing, flagging,
 * sharing, sending a photo and reading quality texts. OpenProduct stores a signed-in user, starts
 * the app, searches, and selects a result, returning that screen's text. Later Run calls continue
 * from that screen. Some tests also call Service directly, either before opening a product so the
 * screen shows that data, or after the UI steps to check what was posted. ProductRulesTests builds
 * the view models and ProductController.TableSource in process, without the app, to pin down the
 * review row rules.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using WelriZo.iOS;
using Xunit;

namespace WelriZo.Tests
{
	// Issue 8: product screen, rate and review, brand screen, flag, share and photo, about quality — run in the app,
	// signed in as Erin, given a subscription through the server before the start.
	public class ProductJobsTests : AppTest
	{
		/// <summary>
		/// The tests pass 1 for a product result and 2 for a brand result; row picks the entry
		/// within that section.
		/// </summary>
		async Task<string> OpenProduct(string search, int section = 1, int row = 0)
		{
			await StoredUser("erin@example.com", "password5");
			Start();
			Run("type _searchBar " + search);
			return Run("select _searchResults " + section + " " + row);
		}

		[Fact]
		public async Task ViewProduct_ShowsItsPartsAndOpensThem()
		{
			// A second member signs in and posts a review for product 12 before the app starts, so
			// the screen's review count and review rows include it.
			var ben = await Service.Login("ben@example.com", "password2");
			Service.Session = ben.Session;
			await Service.RateProduct(12, 5, "Mild and fresh.");   // a review on the server, by another member

			var screen = await OpenProduct("farmer's cheese");
			Assert.Contains("Screen: ProductController", screen);
			Assert.Contains("_productLabel: \"Farmer's Cheese\"", screen);
			Assert.Contains("_qualityButton: button \"Best\"", screen);
			// (1) is the review count: the one review posted above.
			Assert.Contains("_ratingView/5: \"(1)\"", screen);
			Assert.Contains("_tableView[0,0]: \"Wild Harvest Farm\"", screen);
			Assert.Contains("_tableView[1,0]: \"Order by Phone\"", screen);
			Assert.DoesNotContain("Order Online", screen);   // the brand doesn't sell online
			Assert.Contains("_tableView[2,1]: \"Mild and fresh.\" | \"Ben Carter\"", screen);
			Assert.Contains("_tableView[3,0]: \"04/13/2014\" | \"Anna Baker\"", screen);

			// Calling asks for confirmation first, and alert button 1 confirms and dials the
			// brand's number.
			Assert.Contains("Alert: \"Would you like to call Wild Harvest Farm?\"", Run("select _tableView 1 0"));
			Assert.Contains("Opened URL: tel:3035550106", Run("alert 1"));
			Assert.Contains("Opened URL: http://www.wildharvest.example/stores", Run("select _tableView 1 2"));
			// Each selection pushes a screen (reviewer, brand, another product), and each nav back
			// pops one, ending at the product first opened.
			Assert.Contains("_nameLabel: \"Ben Carter\"", Run("select _tableView 2 1"));
			Run("nav back");
			Assert.Contains("_brandLabel: \"Wild Harvest Farm\"", Run("select _tableView 0 0"));
			Assert.Contains("_productLabel: \"Heirloom Tomatoes\"", Run("select _tableView 1 1"));   // another of its products
			Run("nav back");
			Assert.Contains("_productLabel: \"Farmer's Cheese\"", Run("nav back"));   // the product it was opened for
		}

		[Fact]
		public async Task RateAndReview_PostsAndShowsTheReviewOnTop()
		{
			// With no review yet by this user, row 2,0 is the rate prompt. Star index 4 gives a
			// rating of 5, which is checked on the server below.
			Assert.Contains("_tableView[2,0]: \"Tap a star to rate this product\"", await OpenProduct("raw whole milk"));
			Assert.Contains("button \"Post\"", Run("tap _tableView[2,0]._ratingView/4"));
			Run("type _tableView[2,0]._textView Best milk in town.");
			var screen = Run("tap _tableView[2,0]._post");
			// The new review takes row 0 and pushes the existing review down to row 1.
			Assert.Contains("_tableView[2,0]: \"Best milk in town.\" | \"Erin Fox\"", screen);
			Assert.Contains("_tableView[2,1]: \"Great milk, a bit pricey.\" | \"Ben Carter\"", screen);

			// Reviews of product 1, the one opened above, are read back, and the first is expected
			// to be this user's.
			var review = (await Service.GetReviews(1)).First();
			Assert.Equal("Best milk in town.", review.Text);
			Assert.Equal(5, review.Rating);
			Assert.Equal("Erin Fox", review.User.Name);
		}

		[Fact]
		public async Task RateWithEmptyText_AsksForTheReviewFirst()
		{
			await OpenProduct("ultra-pasteurized");
			// Star index 1 means a rating of 2, which the last line confirms on the server.
			Run("tap _tableView[2,0]._ratingView/1");
			var screen = Run("tap _tableView[2,0]._post");
			Assert.Contains("\"Please enter a review\"", screen);
			Assert.Contains("text field 0", screen);
			// The alert's text field takes the review, and button 1 posts the review with it.
			Assert.Contains("_tableView[2,0]: \"Too processed.\" | \"Erin Fox\"", Run("alert 1 Too processed."));
			Assert.Equal(2, (await Service.GetReviews(3)).First(r => r.User.Name == "Erin Fox").Rating);
		}

		[Fact]
		public async Task ViewBrand_ButtonsItHasAvailabilityAndProducts()
		{
			// Section 2 selects a brand result rather than a product.
			var screen = await OpenProduct("green pastures", section: 2);
			Assert.Contains("_brandLabel: \"Green Pastures Dairy\"", screen);
			Assert.Contains("_callButton: button \"Call\"", screen);
			Assert.Contains("_websiteButton: button \"Website\"", screen);
			Assert.Contains("_tableView[0,0]: \"Order by Phone\"", screen);
			Assert.Contains("_tableView[0,2]: \"Available in Stores\"", screen);
			Assert.Contains("\"Raw Cheddar\" | \"(1)\"", screen);
			Assert.Contains("_productLabel: \"Raw Cheddar\"", Run("select _tableView 1 1"));

			// The brand is added on the server while the app runs, and the later search fetches it
			// fresh.
			await Service.AddBrand(new Brand { Name = "Quiet Orchard", Availability = Availability.Stores });   // no phone, no website
			Run("nav back");
			Run("nav back");
			Run("type _searchBar quiet orchard");
			screen = Run("select _searchResults 2 0");
			Assert.Contains("_brandLabel: \"Quiet Orchard\"", screen);
			// Without a phone or website, the brand screen leaves out those buttons.
			Assert.DoesNotContain("_callButton", screen);
			Assert.DoesNotContain("_websiteButton", screen);
		}

		[Fact]
		public async Task Flag_ProductAndBrand_SentThankedAndClosed()
		{
			await OpenProduct("raw whole milk");
			// nav right opens the action list, and its entry 2 is Flag.
			Run("nav right");
			Assert.Contains("Screen: FlagController \"Flag Product\"", Run("alert 2"));
			Run("type _issueTextView The price is wrong.");
			var screen = Run("tap _flagButton");
			// Sending closes the flag screen and shows a thank-you alert, which alert 0 dismisses.
			Assert.DoesNotContain("FlagController", screen);
			Assert.Contains("\"Submitted for review.\"", screen);
			Run("alert 0");
			Run("nav right");
			Run("alert 2");
			Run("type _issueTextView Typed then cancelled.");
			// Cancelling also closes the screen, without sending.
			Assert.DoesNotContain("FlagController", Run("tap _cancelBarButton"));
			Run("nav right");
			Run("alert 2");
			Assert.Contains("\"Message can't be blank.\"", Run("tap _flagButton"));   // the cancelled text is not sent
			Run("alert 0");

			// Row 0,0 opens the brand, where the same action flags the brand instead and thanks
			// with a different text.
			Run("select _tableView 0 0");
			Run("nav right");
			Assert.Contains("Screen: FlagController \"Flag Brand\"", Run("alert 2"));
			Run("type _issueTextView Wrong phone number.");
			Assert.Contains("\"Thank you for your comments.\"", Run("tap _flagButton"));
		}

		[Fact]
		public async Task ShareAndPhoto_ComposersCarryTheProduct()
		{
			await OpenProduct("raw whole milk");
			Run("nav right");
			// Entry 3 shares to the social composer, with product and brand in the text and an
			// image attached.
			var screen = Run("alert 3");
			Assert.Contains("Facebook post: Check out Raw Whole Milk from Green Pastures Dairy", screen);
			Assert.Contains("Image: ", screen);
			Run("mail send");
			Run("nav right");
			screen = Run("alert 4");
			Assert.Contains("Subject: A great food you need to try!", screen);
			Assert.Contains("Body: Check out Raw Whole Milk from Green Pastures Dairy", screen);
			Run("mail send");

			// A unique name in the temp folder, and the finally block removes the file even if a
			// photo step throws.
			var file = Path.Combine(Path.GetTempPath(), "welrizo-photo-" + Guid.NewGuid().ToString("N") + ".jpg");
			File.WriteAllBytes(file, Photo(8));
			try
			{
				Run("photo " + file);
				Run("nav right");
				screen = Run("alert 0");
			}
			finally { File.Delete(file); }
			Assert.Contains("Mail to: photos@company.example", screen);
			Assert.Contains("Subject: Green Pastures Dairy Raw Whole Milk", screen);
			// Photo returns eight bytes whatever its seed, so the attachment must report 8 bytes.
			Assert.Contains("Attachment: product.jpg (image/jpeg, 8 bytes)", screen);
		}

		[Fact]
		public async Task AboutQuality_TextsOfTheCategoryRowOrTheProduct()
		{
			var texts = await Service.GetQualityText();
			// Looks up one category's text for one quality. Single fails if the server has none or
			// more than one.
			Func<int, Quality, string> text = (category, quality) => texts.Single(q => q.CategoryId == category && q.Quality == quality).Value;
			await StoredUser("erin@example.com", "password5");
			Start();
			Run("type _searchBar cheese");
			var screen = Run("tap _searchResults[0,0]._quality");   // Aged Cheese
			Assert.Contains("_bestLabel: \"" + text(5, Quality.Best) + "\"", screen);
			Assert.Contains("_goodLabel: \"" + text(5, Quality.Good) + "\"", screen);
			Assert.Contains("_avoidLabel: \"" + text(5, Quality.Avoid) + "\"", screen);
			Assert.DoesNotContain("AboutQualityController", Run("tap _closeButton"));

			Run("select _searchResults 1 0");   // Farmer's Cheese, a Fresh Cheese
			Assert.Contains("_bestLabel: \"" + text(6, Quality.Best) + "\"", Run("tap _qualityButton"));

			Run("tap _closeButton");
			Run("nav back");
			Run("tap _searchBar/1");
			Run("tap _scrollView/0");   // Milk
			Run("select _searchResults 1 0");   // Raw Whole Milk
			Run("select _tableView 0 0");
			Assert.Contains("_productLabel: \"Raw Cheddar\"", Run("select _tableView 1 1"));   // an Aged Cheese
			Run("nav back");
			Run("nav back");
			Run("nav back");
			// After three backs the Milk results are shown again, so Quality reads category 23 and
			// not the Aged Cheese viewed last.
			Assert.Contains("_bestLabel: \"" + text(23, Quality.Best) + "\"", Run("nav right"));   // the Milk bar's Quality
		}
	}

	/// <summary>
	/// Builds ProductController.TableSource directly over view models in ServiceContainer, to test
	/// the review section without running the app.
	/// </summary>
	public class ProductRulesTests : ServerTest
	{
		[Fact]
		public void UserHasReviewed_DropsTheRateRow_NewReviewFirst()
		{
			var me = new User { Id = 5 };
			// The source compares each review's user with this one, as the last steps show.
			Settings.User = me;
			ServiceContainer.Register(new LoginViewModel());
			var products = new ProductViewModel { Product = new Product { Id = 1, Brand = new Brand { Name = "Acme" } } };
			ServiceContainer.Register(products);
			ServiceContainer.Register(new BrandViewModel());
			ServiceContainer.Register(new UserViewModel());
			ServiceContainer.Register(new RateProductViewModel());
			var source = new ProductController.TableSource(null);

			Assert.False(source.UserHasReviewed);   // reviews not loaded yet: only the rate row
			// Section 2 holds the rate row plus one row per review: 1 row with no reviews, 3 rows
			// with two.
			Assert.Equal(1, source.RowsInSection(null, 2));
			products.AddReview(new Review { Text = "Old", User = new User { Id = 2 } });
			// A review with no user must neither throw nor count as the user's own.
			products.AddReview(new Review { Text = "No user" });
			Assert.False(source.UserHasReviewed);
			Assert.Equal(3, source.RowsInSection(null, 2));

			products.AddReview(new Review { Text = "Mine", User = me });
			Assert.True(source.UserHasReviewed);
			// Once the user's own review arrives the rate row is dropped, so three reviews still
			// give three rows.
			Assert.Equal(3, source.RowsInSection(null, 2));
			// AddReview puts each new review first, so the order is the reverse of adding.
			Assert.Equal(new[] { "Mine", "No user", "Old" }, products.Reviews.Select(r => r.Text));
		}
	}
}
