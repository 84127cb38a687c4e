using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using WelriZo.Core;
using WelriZo.Core.API;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using WelriZo.iOS;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WelriZo.Tests
{
	// Starts the backend stand-in (stubs/WelriZoServer) for each test, in-process on a free loopback port, and gives each
	// test fresh services in ServiceContainer: a WelriZoWebService pointed at it, in-memory settings, the app's Facebook service.
	public abstract class ServerTest
	{
		/// <summary>
		/// Shared across tests, which is why tests run one at a time.
		/// </summary>
		static WebApplication _server;
		protected static string Domain;
		static readonly string CertFile = System.IO.Path.GetTempFileName();

		protected readonly WelriZoWebService Service;
		protected readonly MemorySettings Settings = new MemorySettings();
		protected readonly LoginViewModel Login;

		protected ServerTest()
		{
			if (_server != null)   // a server of its own for each test: the data each test sees is the seed's
				_server.StopAsync().Wait();
			// Set before Start so the server started next reads it.
			Environment.SetEnvironmentVariable("WELRIZO_SERVER_CERT", CertFile);
			_server = WelriZoServer.Program.Start(0);
			// Port 0 gives a free port. The trailing slash is trimmed so paths can be appended.
			Domain = _server.Urls.First(u => u.StartsWith("http:")).TrimEnd('/');
			Service = new WelriZoWebService { Domain = Domain };
			ServiceContainer.Register<IWebService>(Service);
			ServiceContainer.Register<ISettings>(Settings);
			ServiceContainer.Register<IFacebookService>(new AppleFacebookService());
			// Made after the settings are registered, as it reads them.
			Login = new LoginViewModel();
			ServiceContainer.Register(Login);
		}

		protected async Task<User> SignIn(string email, string password)
		{
			Login.Email = email;
			Login.Password = password;
			await Login.Login();
			return Login.User;
		}

		/// <summary>
		/// Eight bytes starting with the JPEG start-of-image and APP0 markers. The seed only varies
		/// the fifth byte.
		/// </summary>
		protected static byte[] Photo(byte seed) => new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, seed, 1, 2, 3 };
	}

	public class MemorySettings : ISettings
	{
		public int TimesOpened { get; set; }
		public User User { get; set; }
		public bool Tutorial1 { get; set; }
		public bool Tutorial2 { get; set; }
		public bool Tutorial3 { get; set; }
		public bool Tutorial4 { get; set; }
		/// <summary>
		/// Nothing is written anywhere; the values last only as long as the test.
		/// </summary>
		public void Save() { }
	}
}
