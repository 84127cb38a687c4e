using System;
using System.Threading.Tasks;

namespace WelriZo.Core.Data
{
	/// <summary>
	/// Fake service
	/// </summary>
	public class FakeFacebookService : FakeService, IFacebookService
	{
		public FakeFacebookService()
			: base()
		{
		}

		/// <summary>
		/// Perform Facebook login and request permissions
		/// </summary>
		/// <returns>User information from Facebook for linking existing user.</returns>
		public async Task<User> Login()
		{
			// Simulated network delay, so callers see the same asynchronous timing as a real
			// login.
			await SleepTask();

			// Id is always 999, but FacebookId and Session are new GUIDs on each call, so two
			// logins never return the same token. Format "N" gives 32 hex digits with no dashes.
			return new User
			{
				Id = 999,
				Name = "Sample User",
				Email = "sample.user@mail.example",
				City = "Sampletown",
				State = "KY",
				FacebookId = Guid.NewGuid().ToString("N"),
				Session = Guid.NewGuid().ToString("N"),
			};
		}

		/// <summary>
		/// Log out of facebook immediately
		/// </summary>
		public void Logout()
		{
		}

		/// <summary>
		/// Share a URL to Facebook, optionally including a photo
		/// </summary>
		/// <param name="name">Name/title of the page</param>
		/// <param name="url">URL to share</param>
		/// <param name="photoUrl">Photo URL</param>
		/// <param name="description">Message to post</param>
		public void Share(string name, string url, string photoUrl, string description)
		{
		}
	}
}
