/*
 * Holds a user form for both sign-up and profile editing, validating after every field change and
 * sending the result through the web service. CanEdit compares the shown user with the logged-in
 * user from LoginViewModel, and Validate uses it to pick between sign-up and edit rules.
 * CreateUser and UpdateUser copy the form fields into a User and replace User with the service's
 * reply. Clear reloads the fields from User, or empties them when there is none.
 */
using System;
using System.Threading.Tasks;
using WelriZo.Core.Data;
using System.Net.Mail;
using System.Diagnostics;

namespace WelriZo.Core.ViewModels
{
	public class UserViewModel : ViewModelBase
	{
		/// <summary>
		/// Both fields are resolved when the object is built, so the container must already hold
		/// IWebService and LoginViewModel at that point.
		/// </summary>
		readonly IWebService _service = ServiceContainer.Resolve<IWebService>();
		readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel>();

		User _user;
		public User User
		{
			get { return _user; }
			set
			{
				_user = value;
				Validate();
			}
		}

		/// <summary>
		/// True only when the shown user has the same Id as the logged-in user; any null gives
		/// false.
		/// </summary>
		public bool CanEdit
		{
			get
			{
				return _user != null && _loginViewModel.User != null && _user.Id == _loginViewModel.User.Id;
			}
		}

		string _email;
		public string Email
		{
			get { return _email; }
			set
			{
				_email = value;
				Validate();
			}
		}

		string _name;
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				Validate();
			}
		}

		string _password;
		public string Password
		{
			get { return _password; }
			set
			{
				_password = value;
				Validate();
			}
		}

		string _confirm;
		public string Confirm
		{
			get { return _confirm; }
			set
			{
				_confirm = value;
				Validate();
			}
		}

		string _city;
		public string City
		{
			get { return _city; }
			set
			{
				_city = value;
				Validate();
			}
		}

		string _state;
		public string State
		{
			get { return _state; }
			set
			{
				_state = value;
				Validate();
			}
		}

		byte[] _profilePhoto;
		public byte[] ProfilePhoto
		{
			get { return _profilePhoto; }
			set
			{
				_profilePhoto = value;
				Validate();
			}
		}

		byte[] _coverPhoto;
		public byte[] CoverPhoto
		{
			get { return _coverPhoto; }
			set
			{
				_coverPhoto = value;
				Validate();
			}
		}

		UserActivity[] _activity;
		public UserActivity[] Activity
		{
			get { return _activity; }
			private set { _activity = value; }
		}



		public UserViewModel()
		{

		}

		public async Task CreateUser()
		{
			User = await _service.CreateUser(new User { Email = Email, Name = Name, Password = Password, Confirm = Confirm, City = City, State = State, ProfilePhoto = ProfilePhoto, CoverPhoto = CoverPhoto });
		}

		/// <summary>
		/// Edits the current User object in place, so User must be non-null; a blank Password
		/// leaves the user's stored password and confirm untouched.
		/// </summary>
		public async Task UpdateUser()
		{
			var user = User;
			user.Name = Name;
			user.Email = Email;
			user.City = City;
			user.State = State;
			user.ProfilePhoto = ProfilePhoto;
			user.CoverPhoto = CoverPhoto;
			if (!String.IsNullOrEmpty(Password))
			{
				user.Password = Password;
				user.Confirm = Confirm;
			}
			User = await _service.UpdateUser(User);
		}

		public async Task GetActivity()
		{
			Activity = await _service.GetUserActivity(User.Id);
		}

		/// <summary>
		/// The flag is set locally before the service call, and activity is reloaded afterwards.
		/// </summary>
		public async Task UpdatePrivacy(bool @private)
		{
			User.Private = @private;
			await _service.UpdatePrivacy(User.Id, @private);
			await GetActivity();
		}

		public async Task UpdateBio(string bio)
		{
			User.Bio = bio;
			await _service.UpdateBio(User.Id, bio);
		}

		protected override void Validate()
		{
			// Read once so every check in this pass uses the same mode.
			var canEdit = CanEdit;
			ValidProperty(() =>
			{
				if (canEdit)
					return false;
				if (String.IsNullOrEmpty(_email))
					return true;
				try
				{
					var addr = new MailAddress(_email);
					return false;
				}
				catch
				{
					return true;
				}
			}, "Please enter a valid email.");
			ValidProperty(() => (!canEdit && String.IsNullOrEmpty(_name)), "Please enter a name.");
			ValidProperty(() => (!canEdit && String.IsNullOrEmpty(_password)), "Please enter a password.");
			ValidProperty(() => (_password != _confirm), "Passwords do not match.");
			// A null password skips this check, while "abc1234" (7 characters) triggers it.
			ValidProperty(() => (_password != null && _password.Length < 8), "Password must be at least 8 characters.");
			// Applies only when editing, and only when every text field is empty and both photos
			// are null.
			ValidProperty(() => (canEdit && String.IsNullOrEmpty(_email) && String.IsNullOrEmpty(_name) && String.IsNullOrEmpty(_password) && String.IsNullOrEmpty(_city) && String.IsNullOrEmpty(_state) && _coverPhoto == null && _profilePhoto == null), "Nothing has been modified.");


			base.Validate();
		}

		public override void Clear()
		{
			if (User == null)
			{
				Email = Name = Password = Confirm = City = State = null;
			}
			else
			{
				Email = User.Email;
				Name = User.Name;
				Password = Confirm = User.Password;
				City = User.City;
				State = User.State;
			}
			// Photos are cleared in both branches, so they are sent again only if newly picked.
			ProfilePhoto = CoverPhoto = null;
		}
	}
}
