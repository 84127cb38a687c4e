using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MonoTouch.Dialog.Utilities;
using MonoTouch.Foundation;
using MonoTouch.StoreKit;
using WelriZo.Core;
using WelriZo.Core.API;
using WelriZo.Core.Data;
using WelriZo.iOS;
using Xunit;

namespace WelriZo.Tests
{
	// Rules of the iOS stand-in (stubs/MonoTouch) that the app's jobs rest on.
	public class StandInTests
	{
		[Fact]
		public void StoredLoginSurvivesARestart()
		{
			Environment.SetEnvironmentVariable("WELRIZO_DATA", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
			try {
				NSUserDefaults.Reload();
				new AppleSettings { User = new User { Id = 7, Email = "ann@example.com", Session = "s7" }, Tutorial1 = true };
				NSUserDefaults.Reload(); // a restart: the defaults are read from the file again
				var settings = new AppleSettings();
				Assert.Equal("s7", settings.User.Session);
				Assert.True(settings.Tutorial1);
			} finally {
				Environment.SetEnvironmentVariable("WELRIZO_DATA", null);
				NSUserDefaults.Reload();
			}
		}

		class Observer : SKPaymentTransactionObserver
		{
			public TaskCompletionSource<SKPaymentTransactionState> Ended = new TaskCompletionSource<SKPaymentTransactionState>();
			public override void UpdatedTransactions(SKPaymentQueue queue, SKPaymentTransaction[] transactions)
			{
				foreach (var t in transactions.Where(t => t.TransactionState != SKPaymentTransactionState.Purchasing))
					Ended.TrySetResult(t.TransactionState);
			}
		}

		[Fact]
		public async Task StoreSellsNothingAndPaymentsFailUnlessATestApproves()
		{
			var answer = new TaskCompletionSource<SKProductsResponse>();
			var request = new SKProductsRequest(new NSSet("a", "b"));
			request.ReceivedResponse += (s, e) => answer.TrySetResult(e.Response);
			request.Start();
			var response = await answer.Task;
			Assert.Empty(response.Products);
			Assert.Equal(new[] { "a", "b" }, response.InvalidProducts);

			var observer = new Observer();
			SKPaymentQueue.DefaultQueue.AddTransactionObserver(observer);
			try {
				SKPaymentQueue.DefaultQueue.AddPayment(SKPayment.PaymentWithProduct("a"));
				Assert.Equal(SKPaymentTransactionState.Failed, await observer.Ended.Task);
				observer.Ended = new TaskCompletionSource<SKPaymentTransactionState>();
				SKPaymentQueue.TestApprovesPayments = true;
				SKPaymentQueue.DefaultQueue.AddPayment(SKPayment.PaymentWithProduct("a"));
				Assert.Equal(SKPaymentTransactionState.Purchased, await observer.Ended.Task);
			} finally {
				SKPaymentQueue.TestApprovesPayments = false;
				SKPaymentQueue.DefaultQueue.RemoveTransactionObserver(observer);
			}
		}

		[Fact]
		public async Task FacebookSignsInAsTheProfileFileElseFails()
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
			}
		}

		class Updated : IImageUpdated
		{
			public readonly TaskCompletionSource<Uri> Done = new TaskCompletionSource<Uri>();
			public void UpdatedImage(Uri uri) => Done.TrySetResult(uri);
		}

		[Fact]
		public async Task ImageLoaderDownloadsThenAnswersFromItsCache()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 3, 0, 0, 0, 2 };
			using (var listener = new HttpListener()) {
				listener.Prefixes.Add(prefix);
				listener.Start();
				var serve = listener.GetContextAsync().ContinueWith(t => { t.Result.Response.OutputStream.Write(png); t.Result.Response.Close(); });

				var uri = new Uri(prefix + "a.png");
				var updated = new Updated();
				Assert.Null(ImageLoader.DefaultRequestImage(uri, updated));
				Assert.Equal(uri, await updated.Done.Task.WaitAsync(TimeSpan.FromSeconds(10)));
				var image = ImageLoader.DefaultRequestImage(uri, updated);
				Assert.Equal((3f, 2f), (image.Size.Width, image.Size.Height));
				await serve;
			}
		}
	}
}
