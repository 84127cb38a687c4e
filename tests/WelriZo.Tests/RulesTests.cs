/*
 * Tests view model and data rules directly, with the server running but no app: validation
 * messages, the startup choice, availability text and search paging. View models take their
 * services from ServiceContainer, so a test that swaps in another web service registers it before
 * creating the view model.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using Xunit;

namespace WelriZo.Tests
{
	// The rules the jobs rest on: validation messages, startup behaviour, availability text, a cancelled search.
	public class RulesTests : ServerTest
	{
		[Fact]
		public async Task UserViewModel_ValidationMessages()
		{
			// Error reports one message at a time, and each step corrects the field behind the
			// previous message so the next rule is reached.
			var users = new UserViewModel { Email = "not an email", Name = "Ann", Password = "secret123", Confirm = "secret123" };
			Assert.Equal("Please enter a valid email.", users.Error);
			users.Email = "ann@example.com";
			Assert.True(users.IsValid);
			users.Name = "";
			Assert.Equal("Please enter a name.", users.Error);
			users.Name = "Ann";
			users.Confirm = "secret124";
			Assert.Equal("Passwords do not match.", users.Error);
			// The passwords now match but are 5 characters long, below the minimum of 8.
			users.Password = users.Confirm = "short";
			Assert.Equal("Password must be at least 8 characters.", users.Error);

			users.User = await SignIn("dev@example.com", "password4");   // editing one's own profile: only a change is needed
			users.Email = users.Name = users.Password = users.Confirm = null;
			Assert.Equal("Nothing has been modified.", users.Error);
			users.City = "Reno";
			Assert.True(users.IsValid);
		}

		[Fact]
		public async Task LoginViewModel_StartupBehaviourAndLogout()
		{
			// The view model made by the base constructor reports Introduction, while one created
			// afterwards over the same settings reports Login.
			Assert.Equal(StartupBehavior.Introduction, Login.StartupBehavior);   // first launch
			Assert.Equal(StartupBehavior.Login, new LoginViewModel().StartupBehavior);

			await SignIn("ben@example.com", "password2");
			// With a user stored in settings, startup validates the saved session instead.
			Assert.Equal(StartupBehavior.ValidateSession, new LoginViewModel().StartupBehavior);
			Assert.Equal(Login.User.Session, Service.Session);

			Login.Logout();
			Assert.Null(Settings.User);
			Assert.Null(Service.Session);
			Assert.Equal(StartupBehavior.Login, new LoginViewModel().StartupBehavior);
		}

		[Fact]
		public void Brand_AvailabilityString()
		{
			Assert.Equal("Not Available", new Brand().AvailabilityString);
			// ThirdParty also shows as Online, and Online appears only once when both flags are
			// set. No flags at all gives Not Available.
			Assert.Equal("Stores, By Phone, Online", new Brand { Availability = Availability.Stores | Availability.Phone | Availability.ThirdParty }.AvailabilityString);
			Assert.Equal("Online", new Brand { Availability = Availability.Online | Availability.ThirdParty }.AvailabilityString);
		}

		[Fact]
		public void BrandAndFeedbackViewModels_ValidationMessages()
		{
			var brands = new BrandViewModel { BrandName = "" };
			Assert.Equal("You must enter a brand name.", brands.Error);
			brands.BrandName = "Acme";
			Assert.True(brands.IsValid);

			var feedback = new FeedbackViewModel { Subject = "Hi" };
			Assert.Equal("Message is blank.", feedback.Error);
			feedback.Subject = "";
			feedback.Message = "Text";
			Assert.Equal("Subject is blank.", feedback.Error);
		}

		[Fact]
		public async Task SearchViewModel_CancelledSearchKeepsTheResults()
		{
			var search = new SearchViewModel { SearchText = "milk" };
			await search.Search();
			var results = search.Results;
			Assert.NotEmpty(results.Products);

			search.SearchText = "bacon";
			// A token that is already cancelled leaves the previous Results object in place and
			// clears IsBusy.
			await search.Search(new CancellationToken(true));
			Assert.Same(results, search.Results);
			Assert.False(search.IsBusy);

			search.SearchText = "";
			Assert.Equal("SearchText is empty and no category selected.", search.Error);
		}

		[Fact]
		public async Task SearchViewModel_LoadMoreWithEmptySections_AndAFailedPageIsAskedAgain()
		{
			ServiceContainer.Register<IWebService>(new FakeWebService { Sleep = 0 });   // a category's results: no brands, categories or users
			var search = new SearchViewModel { Category = new Category { Id = 3 } };
			await search.Search();
			await search.LoadMore();
			// Loading more pages must still append products when the brand, category and user
			// sections are empty; 8 products are expected here.
			Assert.Equal(8, search.Results.Products.Length);

			ServiceContainer.Register<IWebService>(Service);
			search = new SearchViewModel { SearchText = "a" };
			await search.Search();
			// Port 1 on loopback makes the next page request fail.
			Service.Domain = "http://127.0.0.1:1";
			await Assert.ThrowsAnyAsync<Exception>(() => search.LoadMore());
			Service.Domain = Domain;
			// After the failure the same page is asked for again, so page 2's first product lands
			// at index 10, right after page 1's ten.
			await search.LoadMore();
			Assert.Equal((await Service.Search(null, "a", page: 2)).Products[0].Id, search.Results.Products[10].Id);
		}
	}
}
