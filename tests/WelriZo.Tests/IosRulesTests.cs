using System;
using System.IO;
using System.Threading.Tasks;
using MonoTouch.StoreKit;
using WelriZo.Core;
using WelriZo.Core.API;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using WelriZo.iOS;
using Xunit;

namespace WelriZo.Tests
{
	// Rules of the app's iOS classes that the jobs rest on, run on the iOS stand-in.
	public class IosRulesTests
	{
		[Fact]
		public async Task PurchaseService_NothingSoldAndAFailedPaymentThrows()
		{
			var purchases = new PurchaseService();
			Assert.Empty(await purchases.GetPurchases(new[] { "com.alsavio.welrizo.oneyear2" }));
			await Assert.ThrowsAnyAsync<Exception>(() => purchases.Purchase("com.alsavio.welrizo.oneyear2"));

			SKPaymentQueue.TestApprovesPayments = true;
			try {
				await purchases.Purchase("com.alsavio.welrizo.oneyear2");
			} finally {
				SKPaymentQueue.TestApprovesPayments = false;
				SKPaymentQueue.DefaultQueue.RemoveTransactionObserver(purchases);
			}
		}

		[Fact]
		public async Task Facebook_SignsInAsTheProfileElseFails()
		{
			ServiceContainer.Register<IWebService>(new WelriZoWebService());
			Environment.SetEnvironmentVariable("WELRIZO_FACEBOOK_PROFILE", null);
			await Assert.ThrowsAnyAsync<Exception>(() => new AppleFacebookService().Login());

			var file = Path.GetTempFileName();
			File.WriteAllText(file, "{\"id\":\"42\",\"name\":\"Ann\",\"email\":\"ann@example.com\",\"location\":{\"name\":\"Austin, TX\"}}");
			Environment.SetEnvironmentVariable("WELRIZO_FACEBOOK_PROFILE", file);
			try {
				var user = await new AppleFacebookService().Login();
				Assert.Equal(("42", "Ann", "ann@example.com", "Austin", "TX"), (user.FacebookId, user.Name, user.Email, user.City, user.State));
			} finally {
				Environment.SetEnvironmentVariable("WELRIZO_FACEBOOK_PROFILE", null);
				File.Delete(file);
			}
		}

		class BusyController : BaseController
		{
			public int Changes;
			public BusyController() : base(IntPtr.Zero, typeof(NewsViewModel), false) { }
			protected override void OnIsBusyChanged(object sender, EventArgs e) { Changes++; }
		}

		[Fact]
		public void BaseController_RaisesOnIsBusyChangedForItsViewModelWhileShown()
		{
			ServiceContainer.Register<IWebService>(new WelriZoWebService());
			var news = new NewsViewModel();
			ServiceContainer.Register(news);
			var controller = new BusyController();
			news.IsBusy = true;
			controller.ViewWillAppear(false);
			news.IsBusy = false;
			controller.ViewWillDisappear(false);
			news.IsBusy = true;
			Assert.Equal(1, controller.Changes);
		}
	}
}
