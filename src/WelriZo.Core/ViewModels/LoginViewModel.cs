/*
 * Holds the signed-in user across app launches. The constructor restores the saved user, hands its
 * session to the web service and counts this launch, and StartupBehavior picks the first screen
 * from these. ValidateSession, both logins, Logout and AddSubscription all end in SaveUser, which
 * keeps User, the service's session and the saved settings in step. The three sign-in calls set
 * IsBusy and clear it in finally, so a failure still clears it while the exception reaches the
 * caller.
 */
using System.Threading.Tasks;
using WelriZo.Core.Data;

namespace WelriZo.Core.ViewModels
{
	public class LoginViewModel : ViewModelBase
	{
		readonly IWebService _service = ServiceContainer.Resolve<IWebService> ();
		readonly ISettings _settings = ServiceContainer.Resolve<ISettings> ();
		readonly IFacebookService _facebookService = ServiceContainer.Resolve<IFacebookService> ();

		public User User { get; private set; }

		public string Email { get; set; }

		public string Password { get; set; }

		public StartupBehavior StartupBehavior {
			get {
				if (User != null)
					return StartupBehavior.ValidateSession;
				// The constructor has already counted this launch, so a stored count of 0 reads 1
				// here and gives Introduction; later launches give Login.
				return _settings.TimesOpened <= 1 ? StartupBehavior.Introduction : StartupBehavior.Login;
			}
		}

		public LoginViewModel ()
		{
			User = _settings.User;
			if (User != null)
				_service.Session = User.Session;

			_settings.TimesOpened++;
			_settings.Save ();
		}

		public async Task ValidateSession ()
		{
			IsBusy = true;
			try {
				var user = await _service.ValidateSession (User.Id);
				// Copies the session already held onto the returned user, because SaveUser passes
				// user.Session on to the service and the settings.
				user.Session = User.Session;
				SaveUser (user);
			} finally {
				IsBusy = false;
			}
		}

		public async Task Login ()
		{
			IsBusy = true;
			try {
				SaveUser (await _service.Login (Email, Password));
			} finally {
				IsBusy = false;
			}
		}

		public async Task LoginWithFacebook ()
		{
			IsBusy = true;
			try {
				var facebookUser = await _facebookService.Login ();
				SaveUser (await _service.LoginWithFacebook (facebookUser));
			} finally {
				IsBusy = false;
			}
		}

		public void Logout ()
		{
			_facebookService.Logout ();
			SaveUser (null);
		}

		public Task ResetPassword (string email)
		{
			return _service.ResetPassword (email);
		}

		public async Task AddSubscription (InAppPurchase purchase)
		{
			// Needs a signed-in User; its subscription is replaced in place and the user is then
			// saved again.
			User.Subscription = await _service.AddSubscription (User.Id, purchase);
			SaveUser (User);
		}

		void SaveUser (User user)
		{
			User = user;
			_service.Session = user == null ? null : user.Session;
			_settings.User = user;
			_settings.Save ();
		}
	}
}
