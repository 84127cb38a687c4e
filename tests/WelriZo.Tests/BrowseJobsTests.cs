/*
 * Runs browse and search flows in the simulator: a category list sorted and filtered, the
 * all-foods search with its sections, paging and filters, the prompts for users without a login or
 * subscription, the App Overview with its pop-up tips, and the update check. Before is the helper
 * most asserts use to check the order of two items in a screen dump. Facts that need a signed-in
 * user call StoredUser before Start, and the update check's environment variable is cleared in a
 * finally block.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace WelriZo.Tests
{
	// Issue 6: browse a category, search all foods, the subscription prompt, the App Overview and tutorials, the update check.
	public class BrowseJobsTests : AppTest
	{
		static bool Before(string screen, string first, string second)
		{
			// Compares first occurrences: true only if first appears and comes ahead of second. If
			// second is missing, IndexOf gives -1 and the answer is false, so an absent item never
			// passes as ordered; with first at 40 and second at 100 it is true.
			return screen.IndexOf(first) >= 0 && screen.IndexOf(first) < screen.IndexOf(second);
		}

		[Fact]
		public void BrowseCategory_SortedNarrowedSearchedThenCancelledToHome()
		{
			Start();
			// The first category button opens that category, which the asserts expect to be Milk.
			var screen = Run("tap _scrollView/0");
			Assert.Contains("Screen: CategoryController \"Milk\"", screen);
			Assert.True(Before(screen, "\"Raw Whole Milk\"", "\"Grass-fed Whole Milk\""));   // the Home sort: quality
			screen = Run("segment _categorySegmentControl 0");
			Assert.True(Before(screen, "\"Grass-fed Whole Milk\"", "\"Raw Whole Milk\""));   // A-Z
			// The phone filter keeps only one of the two products, so the segment filters rather
			// than reorders.
			screen = Run("segment _availabilitySegment1 1");   // by phone
			Assert.Contains("\"Raw Whole Milk\"", screen);
			Assert.DoesNotContain("\"Grass-fed Whole Milk\"", screen);
			// Text with no match gives the category's own empty message.
			Assert.Contains("No results for zzz in the Milk category.", Run("type _searchBar zzz"));
			Assert.Contains("Screen: HomeController", Run("tap _searchBar/1"));   // Cancel
		}

		[Fact]
		public async Task SearchAllFoods_SectionsSegmentsLoadMoreAndNoMatch()
		{
			await StoredUser("frank@example.com", "password6");
			Start();
			// A one-letter query is broad enough to fill all four sections.
			var screen = Run("type _searchBar a");
			foreach (var header in new[] { "CATEGORIES", "PRODUCTS", "BRANDS", "USERS" })
				Assert.Contains(": " + header + "\n", screen);
			// The products section shows ten rows and then Load More; selecting it is expected to
			// add rows through index 19, a second page.
			Assert.Contains("_searchResults[1,10]: \"Load More...\"", screen);
			Assert.Contains("_searchResults[1,19]: ", Run("select _searchResults 1 10"));

			screen = Run("segment _filterSegment1 1");   // products only
			Assert.DoesNotContain("BRANDS", screen);
			Run("type _searchBar milk");
			Assert.DoesNotContain("Ultra-Pasteurized Skim Milk", Run("segment _qualitySegment 1"));   // best
			screen = Run("segment _availabilitySegment1 1");   // by phone
			Assert.Contains("\"Raw Whole Milk\"", screen);
			Assert.DoesNotContain("Sunrise Creamery", screen);
			// Outside a category the empty message names the Shopping Guide instead.
			Assert.Contains("No results for qqqq in the Shopping Guide yet.", Run("type _searchBar qqqq"));
		}

		[Fact]
		public async Task SubscriptionPrompt_LoginOrSubscriptionsElseTheRowsScreen()
		{
			Start();
			Run("type _searchBar milk");
			// With no user, selecting a product or tapping + raises Subscription Required; No
			// Thanks just closes it.
			Assert.Contains("Alert: \"Subscription Required\"", Run("select _searchResults 1 0"));
			Assert.DoesNotContain("Alert:", Run("alert 0"));   // No Thanks
			Assert.Contains("Alert: \"Subscription Required\"", Run("nav right"));   // +
			Assert.Contains("Screen: FacebookLoginController", Run("alert 1"));   // Continue: the LoginScreen segue

			// StoredUser overwrites the saved settings and the next Start relaunches with them: a
			// user without a subscription is led to Subscriptions instead of login.
			await StoredUser("ben@example.com", "password2", subscribed: false);
			Start();
			Run("type _searchBar milk");
			Run("select _searchResults 1 0");
			Assert.Contains("Screen: SubscriptionsController", Run("alert 1"));

			// A subscribed user gets no prompt, and brand and product rows open their screens
			// directly.
			await StoredUser("frank@example.com", "password6");
			Start();
			Run("type _searchBar a");
			Assert.Contains("Screen: BrandController", Run("select _searchResults 2 0"));
			Run("nav back");
			Assert.Contains("Screen: ProductController", Run("select _searchResults 1 0"));
		}

		[Fact]
		public void Overview_FirstLaunchAndMenu_PopUpsHideOnATouchAndStayHidden()
		{
			Assert.Contains("On top: OverviewScrollview", Start());
			// Get Started closes the overview and brings the first pop-up tip; each tip disappears
			// when tapped and the next appears, the third only on the first search.
			var screen = Run("tap NavigationController.View/3/4");   // Get Started
			Assert.DoesNotContain("OverviewScrollview", screen);
			Assert.Contains("_popUp1Label: ", screen);
			screen = Run("tap _popUp1");
			Assert.DoesNotContain("_popUp1Label", screen);
			Assert.Contains("_popUp2Label: ", screen);
			Assert.DoesNotContain("_popUp2Label", Run("tap _popUp2"));
			Assert.Contains("_popUp3Label: ", Run("type _searchBar milk"));
			Assert.DoesNotContain("_popUp3Label", Run("tap _popUp3"));

			// A later launch shows neither the overview nor any tip, the search tip included, yet
			// the menu's App Overview item brings the overview back.
			screen = Start();   // the next launch
			Assert.DoesNotContain("OverviewScrollview", screen);
			Assert.DoesNotContain("_popUp", screen);
			Assert.DoesNotContain("_popUp3Label", Run("type _searchBar milk"));
			Assert.Contains("On top: OverviewScrollview", Run("menu 1 0"));   // App Overview
		}

		[Fact]
		public async Task UpdateCheck_NewerVersionAsksToUpdateAndOpensTheAppStore()
		{
			await StoredUser("erin@example.com", "password5", subscribed: false);   // a later launch
			try {
				// A lookup version above the app's is expected to raise Please Update, and its
				// first button opens the App Store page.
				Environment.SetEnvironmentVariable("WELRIZO_LOOKUP_VERSION", "2.0");
				Assert.Contains("Alert: \"Please Update\"", Start());
				Assert.Contains("Opened URL: itms-apps://itunes.apple.com/app/id", Run("alert 0"));
				// Start clears the _checkedForUpdate static, so this second launch checks again
				// and, with 1.0, shows no alert.
				Environment.SetEnvironmentVariable("WELRIZO_LOOKUP_VERSION", "1.0");
				Assert.DoesNotContain("Alert:", Start());
			} finally {
				// Cleared in finally so that later launches don't see a forced version.
				Environment.SetEnvironmentVariable("WELRIZO_LOOKUP_VERSION", null);
			}
		}
	}
}
