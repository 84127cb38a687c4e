using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using MonoTouch.UIKit;
using Xunit;

namespace WelriZo.Tests
{
	// The whole app, started in the simulator in-process, its HTTP sent to the test server.
	public class AppStartTests : ServerTest
	{
		[Fact]
		public async Task FreshStart_ShowsHomeWithTheServersCategories()
		{
			var categories = await Service.GetCategories();
			var data = Path.Combine(Path.GetTempPath(), "welrizo-" + Guid.NewGuid().ToString("N"));
			var proxy = HttpClient.DefaultProxy;
			Environment.SetEnvironmentVariable("WELRIZO_DATA", data);
			HttpClient.DefaultProxy = new WebProxy(Domain);
			try {
				Assert.Contains("Screen: SplashController", Simulator.Start());
				var screen = Simulator.Run("wait 2500");
				Assert.Contains("Screen: HomeController \"Browse Products\"", screen);
				foreach (var category in categories)
					Assert.Contains("button \"" + category.Name + "\"", screen);
				Assert.Contains("On top: OverviewScrollview", screen); // the first launch
				Assert.Contains("View section 0: BROWSE", Simulator.Run("menu"));
				Assert.StartsWith("error: ", Simulator.Run("tap _nothing"));
			} finally {
				Simulator.Stop();
				HttpClient.DefaultProxy = proxy;
				Environment.SetEnvironmentVariable("WELRIZO_DATA", null);
				if (Directory.Exists(data))
					Directory.Delete(data, true);
			}
		}
	}
}
