using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using MonoTouch.UIKit;
using WelriZo.Core.Data;
using WelriZo.iOS;

namespace WelriZo.Tests
{
	// The whole app in the simulator, in-process: its HTTP goes to the test server, its settings to a fresh folder.
	public abstract class AppTest : ServerTest, IDisposable
	{
		/// <summary>
		/// A folder unique to each test instance, so stored settings never carry over between
		/// tests.
		/// </summary>
		readonly string _data = Path.Combine(Path.GetTempPath(), "welrizo-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Kept so Dispose can restore it, since the constructor routes all the app's HTTP through
		/// the test server.
		/// </summary>
		readonly IWebProxy _proxy = HttpClient.DefaultProxy;

		protected AppTest()
		{
			// Stops any app left running by an earlier test before the environment changes.
			Simulator.Stop();
			Environment.SetEnvironmentVariable("WELRIZO_DATA", _data);
			HttpClient.DefaultProxy = new WebProxy(Domain);
		}

		// Before the start: a user signed in earlier (as the app stores one), given a subscription through the
		// server's own endpoint, never through the app; and the App Overview already seen.
		protected async Task<User> StoredUser(string email, string password, bool subscribed = true)
		{
			var user = await Service.Login(email, password);
			Service.Session = user.Session;
			if (subscribed)
				user.Subscription = await Service.AddSubscription(user.Id, InAppPurchase.OneYear);
			// TimesOpened 1 counts as an earlier launch, so the App Overview is not shown.
			var settings = new AppleSettings { User = user, TimesOpened = 1 };
			settings.Save();
			return user;
		}

		// A user of its own on the server (password "password9"), for a job that changes it: its email.
		protected async Task<string> NewUser(string name)
		{
			var email = name.Replace(" ", "").ToLower() + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
			await Service.CreateUser(new User { Email = email, Name = name, Password = "password9", Confirm = "password9" });
			return email;
		}

		// Starts the app and waits out the splash screen: the screen after it.
		protected string Start()
		{
			// Each start is a new launch of the app, whose statics start over as in a new process.
			foreach (var flag in new[] { "_overviewShown", "_checkedForUpdate" })
				typeof(HomeController).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			Simulator.Start();
			// 2500 ms outlasts the splash screen, and the returned text is the screen shown after
			// it.
			return Run("wait 2500");
		}

		protected string Run(string command)
		{
			return Simulator.Run(command);
		}

		public void Dispose()
		{
			Simulator.Stop();
			HttpClient.DefaultProxy = _proxy;
			Environment.SetEnvironmentVariable("WELRIZO_DATA", null);
			// The folder exists only if settings were saved.
			if (Directory.Exists(_data))
				Directory.Delete(_data, true);
		}
	}
}
