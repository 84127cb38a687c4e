/*
 * Checks the first launch and a launch with a saved user: Home lists every category the server
 * returns, the App Overview appears only on a first launch, and a stored session shows the user in
 * the menu.
 */
using System.Threading.Tasks;
using Xunit;

namespace WelriZo.Tests
{
	public class AppStartTests : AppTest
	{
		[Fact]
		public async Task FreshStart_ShowsHomeWithTheServersCategories()
		{
			var categories = await Service.GetCategories();
			var screen = Start();
			Assert.Contains("Screen: HomeController \"Browse Products\"", screen);
			foreach (var category in categories)
				Assert.Contains("button \"" + category.Name + "\"", screen);
			Assert.Contains("On top: OverviewScrollview", screen); // the first launch
			Assert.Contains("View section 0: BROWSE", Run("menu"));
		}

		[Fact]
		public async Task StoredUser_SessionValidatedAtStart()
		{
			await StoredUser("anna@example.com", "password1", subscribed: false);
			Assert.DoesNotContain("OverviewScrollview", Start());
			Assert.Contains("button \"Anna Baker\"", Run("menu"));
		}
	}
}
