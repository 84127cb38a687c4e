/*
 * Drives the app through its command runner to cover the contribution screens: suggesting a
 * product with a photo, adding or choosing a brand, news, the quality guide, about, invite,
 * contact and feedback. Tests that need a member first store one through NewMember and then call
 * Start. Each Run command returns screen text, which is matched with Assert.Contains. Several
 * tests then query the server through Service to confirm what the screens sent, such as the
 * activity entry, the brand fields or the uploaded photo bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using WelriZo.Core.Data;
using Xunit;

namespace WelriZo.Tests
{
	// Issue 9: suggest a product, add a brand, news, the quality guide, about, invite, contact us, feedback.
	public class ContributeJobsTests : AppTest
	{
		// A member of its own, stored as signed in before the start.
		async Task<User> NewMember(bool subscribed = true)
		{
			// The subscribed flag passes straight through to StoredUser. Only the feedback test
			// turns it off.
			return await StoredUser(await NewUser("New Member"), "password9", subscribed);
		}

		[Fact]
		public async Task SuggestProduct_FromHomesPlus_AddsItWithBrandAndPhoto()
		{
			var user = await NewMember();
			// Six hex characters of a fresh GUID keep the name distinct, so the later lookup by
			// name matches only this product.
			var name = "Beef Sticks " + Guid.NewGuid().ToString("N").Substring(0, 6);
			var file = Path.GetTempFileName();
			// These exact bytes are compared later with what the server returns at the photo URL,
			// so the upload must carry them unchanged.
			var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 40, 0, 0, 0, 30 };
			File.WriteAllBytes(file, png);
			Start();
			Assert.Contains("Screen: ProductGuideController \"How to Add Products\"", Run("nav right"));
			Run("tap _nextButton");
			Run("type _searchBar Blue Ridge");
			// Choosing the first search result fills the Brand row of the suggestion form.
			Assert.Contains("\"Brand\" | \"Blue Ridge Meats\"", Run("select SearchDisplayController.SearchResultsTableView 0 0"));
			Run("type _tableView[0,0].TextField " + name);
			Run("photo " + file);
			Run("tap _tableView[1,0]._button");
			var review = Run("nav right");
			Assert.Contains("_brandLabel: \"Blue Ridge Meats\"", review);
			Assert.Contains("_productLabel: \"" + name + "\"", review);
			Assert.Contains("_productImage: image", review);
			Assert.Contains("_titleLabel: \"Thank You!\"", Run("nav right"));
			File.Delete(file);

			// The new product is found through the member's activity list. Its ProductId then
			// leads to the stored product and its brand.
			var added = (await Service.GetUserActivity(user.Id)).First(a => a.Name == name);
			Assert.Equal(ActivityType.AddProduct, added.Type);
			Assert.Equal("Blue Ridge Meats", (await Service.GetProduct(added.ProductId.Value)).BrandName);
			// The relative PhotoUrl is appended to Domain to form the full address, and the
			// download must match the written file byte for byte.
			Assert.Equal(png, await new HttpClient().GetByteArrayAsync(Domain + added.PhotoUrl));
			Assert.Contains("Window: FlyoutController > MainNavController [Browse Products]\n", Run("tap _okayButton"));

			// Running the flow a second time checks that the form was reset after the previous
			// submit.
			Run("nav right");
			Run("tap _nextButton");
			Run("type _searchBar Blue Ridge");
			Run("select SearchDisplayController.SearchResultsTableView 0 0");
			review = Run("nav right");
			Assert.Contains("Screen: ReviewProductController", review);
			Assert.DoesNotContain("_productLabel", review);   // a new suggestion starts with no name
			Assert.DoesNotContain("_productImage", review);   // and no photo
		}

		[Fact]
		public async Task AddBrand_BlankNameStays_ThenAddsItAndGoesOnToSuggestProduct()
		{
			await NewMember();
			var name = "Valley Farm " + Guid.NewGuid().ToString("N").Substring(0, 6);
			Start();
			Run("nav right");
			Run("tap _nextButton");
			// Row 0,0 of the brand list opens the add-brand form. Moving on while the name is
			// blank raises the validation alert.
			Run("select _tableView 0 0");
			var blank = Run("nav right");
			Assert.Contains("\"You must enter a brand name.\"", blank);
			Assert.Contains("Screen: AddBrandController", Run("alert 0"));
			Run("type _brandNameText " + name);
			Run("type _phoneText 555-0101");
			Run("type _websiteText http://valley.example");
			// The stores button toggles: the first tap shows its checkmark and the second removes
			// it. Only Online is left set, which the server check below expects.
			Assert.Contains("_storesCheckmark: image", Run("tap _availableStoresButton"));
			Run("tap _availableOnlineButton");
			Assert.DoesNotContain("_storesCheckmark", Run("tap _availableStoresButton"));   // unchecked again
			var suggest = Run("nav right");
			Assert.Contains("Screen: SuggestProductController", suggest);
			Assert.Contains("\"Brand\" | \"" + name + "\"", suggest);
			var back = Run("nav back");   // the form starts again from the name, as its model does
			Assert.Contains("_brandNameText: text field \"" + name + "\"", back);
			Assert.DoesNotContain("555-0101", back);
			Assert.DoesNotContain("_OnlineCheckmark", back);

			// Single also proves the brand was stored once, even though going back re-enters the
			// form.
			var brand = (await Service.GetBrands()).Single(b => b.Name == name);
			Assert.Equal(Availability.Online, brand.Availability);
			Assert.Equal("555-0101", brand.Phone);
			Assert.Equal("http://valley.example", brand.Website);
		}

		[Fact]
		public async Task SelectBrand_SearchFiltersIgnoringCase_NoMatchOffersANewBrandByThatName()
		{
			await NewMember();
			Start();
			Run("nav right");
			Run("tap _nextButton");
			// The query has extra spaces and capitals, so matching must trim it and ignore case.
			// Exactly one row is expected.
			var found = Run("type _searchBar  RIDGE ");
			Assert.Contains("SearchResultsTableView[0,0]: \"Blue Ridge Meats\"", found);
			Assert.DoesNotContain("SearchResultsTableView[0,1]", found);
			// With no match, the only row offers a new brand, and choosing it carries the typed
			// text into the brand name field.
			Assert.Contains("SearchResultsTableView[0,0]: \"Add a New Brand\"", Run("type _searchBar zzz"));
			Assert.Contains("_brandNameText: text field \"zzz\"", Run("select SearchDisplayController.SearchResultsTableView 0 0"));
		}

		[Fact]
		public async Task News_ShowsTheServersPosts_ReadMoreAndChoosingOpenTheSite()
		{
			// The news is read from the server first, so the expected date, author, title and
			// links come from the same data the screen shows.
			var news = await Service.GetNews();
			Start();
			var screen = Run("menu 0 1");
			Assert.Contains("Screen: NewsController \"WelriZo News\"", screen);
			// The date goes through ToShortDateString, so the expected text follows the test
			// process's culture.
			Assert.Contains("\"" + news[0].Date.ToShortDateString() + " by " + news[0].Author + "\" | \"" + news[0].Title + "\"", screen);
			// Post 1 opens through its Read More button and post 2 through row selection. Both
			// open that post's Website.
			Assert.Contains("Opened URL: " + news[1].Website, Run("tap _tableView[1,0]._readMoreButton"));
			Assert.Contains("Opened URL: " + news[2].Website, Run("select _tableView 2 0"));
		}

		[Fact]
		public async Task HowFoodsAreChosen_IntroThenEachCategorysQualityTexts()
		{
			var categories = await Service.GetCategories();
			var avoid = (await Service.GetQualityText()).First(q => q.CategoryId == categories[0].Id && q.Quality == Quality.Avoid);
			Start();
			var screen = Run("menu 1 1");
			// Section 3 is the intro and the categories follow from section 4 on. The last
			// category therefore sits at section Length + 3; with 5 categories, that is section 8.
			Assert.Contains("_tableView section 3: How foods are chosen in each category", screen);
			Assert.Contains("_tableView section 4: " + categories[0].Name + "\n", screen);
			// Row 2 of the first category's section holds its Avoid text.
			Assert.Contains("_tableView[4,2]: button \"Avoid\" | \"" + avoid.Value + "\"", screen);
			Assert.Contains("_tableView section " + (categories.Length + 3) + ": " + categories.Last().Name + "\n", screen);
		}

		[Fact]
		public void AboutAndTerms_VersionFromInfoPlist_LinksOpen()
		{
			Start();
			Assert.Contains("_tableView[1,0]: \"Version\" | \"1.0\"", Run("menu 1 2"));
			Assert.Contains("Opened URL: http://guide.example/terms/", Run("select _tableView 1 1"));
			Assert.Contains("Opened URL: http://guide.example/privacy/", Run("select _tableView 1 2"));
			Assert.Contains("Opened URL: http://www.harvest-society.example/about/whyjoin", Run("tap _tableView[0,0]._memberButton"));
			Assert.Contains("Opened URL: http://www.dietfoundation.example/basics/dietary-guidelines", Run("tap _tableView[0,1]._dietaryPrinciplesButton"));
		}

		[Fact]
		public void InviteFriends_MailAndFacebookComposers()
		{
			Start();
			Run("menu 1 3");
			var mail = Run("tap _inviteEmail");
			Assert.Contains("Subject: Find WelriZo", mail);
			Assert.Contains("Download it from iTunes here: http://bit.ly/1clGSTH", mail);
			// Dismissing the mail composer returns to the invite screen, so the next tap can open
			// the other composer.
			Run("mail cancel");
			Assert.Contains("Facebook post: Here's a new mobile app", Run("tap _inviteFacebook"));
		}

		[Fact]
		public void ContactUs_MailToTheContactAddress()
		{
			Start();
			Assert.Contains("Mail to: contact@foodguide.example", Run("menu 1 4"));
		}

		[Fact]
		public async Task Feedback_FromSettings_BlankShowsTheMessage_SentIsThanked()
		{
			await NewMember(subscribed: false);
			Start();
			Run("menu");
			Run("tap View.TableHeaderView/2");
			Assert.Contains("Screen: FeedbackController", Run("nav right"));
			Assert.Contains("\"Subject is blank.\"", Run("tap _sendFeedbackButton"));
			Run("alert 0");
			Run("type _subjectField Search idea");
			Run("type _message Please add an organic filter.");
			var sent = Run("tap _sendFeedbackButton");
			Assert.Contains("\"Thank you for your feedback!\"", sent);
			// After sending, the subject field is cleared.
			Assert.Contains("_subjectField: text field \"\"", sent);
		}
	}
}
