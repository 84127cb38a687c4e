/*
 * Drives the whole app in the simulator through the account screens (login, Facebook login,
 * sign-up, password reset, subscriptions, profile, profile editing and settings) and checks both
 * the screen dump each command returns and, through the web service, what the server stored. Each
 * fact starts from a fresh launch via Start, usually after StoredUser has saved a signed-in user
 * in the app's settings, and then sends commands through Run. Facts that change a user's email,
 * photos or privacy first make a user of their own with NewUser, and the one that edits a seeded
 * user's bio writes it back in a finally block. Process-wide switches such as environment
 * variables and the payment-approval flag are also reset in finally blocks, so they don't leak
 * into later facts.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MonoTouch.StoreKit;
using MonoTouch.UIKit;
using WelriZo.Core.Data;
using WelriZo.iOS;
using Xunit;

namespace WelriZo.Tests
{
	// Issue 7: log in, Facebook log in, create account, forgot password, subscriptions, profile, edit profile, settings.
	public class AccountJobsTests : AppTest
	{
		// "S R" of the table row showing the text.
		static string Row(string screen, string text)
		{
			// Finds the first dump line of the form _tableView[S,R]: that contains the quoted
			// text; [^\n]* keeps the match on one line and Regex.Escape makes dots or parentheses
			// in the text literal. For the line _tableView[1,3]: | "Added X" it returns "1 3",
			// ready to append to a select command.
			var row = Regex.Match(screen, @"_tableView\[(\d+),(\d+)\]: [^\n]*""" + Regex.Escape(text) + "\"");
			// A missing row fails here with the text as the message, rather than later as a select
			// on a wrong row.
			Assert.True(row.Success, text);
			return row.Groups[1].Value + " " + row.Groups[2].Value;
		}

		// From Home, as a user without a login: Subscriptions, buy, "Login Required", Continue.
		string OpenLogin()
		{
			Start();
			Run("menu 2 0");
			Assert.Contains("Alert: \"Login Required\"", Run("tap _annualButton"));
			return Run("alert 1");
		}

		[Fact]
		public async Task LogIn_StaleSessionOpensLogin_SignInIsStoredAndValidatedAtNextStart()
		{
			var user = await StoredUser("ben@example.com", "password2", subscribed: false);
			// A session the server never issued: the start-up validation is expected to reject it,
			// so the app opens on the login screen instead of Home.
			user.Session = user.Id + "-tampered";
			new AppleSettings { User = user }.Save();
			Assert.Contains("Window: LoginNavController [FacebookLoginController]", Start());

			Run("type _emailEditText ben@example.com");
			// A wrong password comes first, so the alert path is covered before the good sign-in.
			Run("type _passwordEditText wrong-password");
			Assert.Contains("\"Invalid email or password.\"", Run("tap _signInButton"));
			Run("alert 0");
			Run("type _passwordEditText password2");
			Assert.Contains("Screen: SubscriptionsController", Run("tap _signInButton"));
			Assert.StartsWith("https://", WelriZo.Core.ServiceContainer.Resolve<IWebService>().Domain);   // the password went over TLS

			// Stop and Start make a new launch; landing on Home with the name in the menu shows
			// that the sign-in was saved to the settings and accepted again.
			Simulator.Stop();
			Assert.Contains("Screen: HomeController", Start());
			Assert.Contains("button \"Ben Carter\"", Run("menu"));
		}

		[Fact]
		public void FacebookLogIn_WithoutAProfileOops_WithOneSignsInAsIt()
		{
			var profile = Path.GetTempFileName();
			// A random id and email make this profile a new Facebook user to the server on every
			// run.
			File.WriteAllText(profile, "{\"id\":\"" + Guid.NewGuid().ToString("N") + "\",\"email\":\"" + Guid.NewGuid().ToString("N") + "@example.com\",\"name\":\"Gina Fox\",\"location\":{\"name\":\"Austin, TX\"}}");
			try {
				OpenLogin();
				// Until WELRIZO_FACEBOOK_PROFILE names a profile file, the Facebook tap is
				// expected to fail with the Oops alert.
				Assert.Contains("Alert: \"Oops!\"", Run("tap _facebook"));
				Run("alert 0");
				Environment.SetEnvironmentVariable("WELRIZO_FACEBOOK_PROFILE", profile);
				Assert.Contains("Screen: SubscriptionsController", Run("tap _facebook"));
				Assert.Contains("button \"Gina Fox\"", Run("menu"));
			} finally {
				// The variable is process-wide, so clearing it and deleting the file here keeps
				// later facts from signing in through this profile.
				Environment.SetEnvironmentVariable("WELRIZO_FACEBOOK_PROFILE", null);
				File.Delete(profile);
			}
		}

		[Fact]
		public async Task CreateAccount_MissingInfoTakenEmailThenCreated()
		{
			OpenLogin();
			Assert.Contains("Screen: CreateUserController", Run("tap _createAccountButton"));
			// Tapping create on an empty form is expected to fail on the email first.
			Assert.Contains("\"Please enter a valid email.\"", Run("tap _table[2,0]._button"));
			Run("alert 0");
			// An email a seeded user already has, with matching passwords, so only the taken-email
			// check can fail.
			Run("type _table[0,0].TextField anna@example.com");
			Run("type _table[0,1].TextField Hank Hill");
			Run("type _table[1,0].TextField password9");
			Run("type _table[1,1].TextField password9");
			Assert.Contains("\"Email has already been taken.\"", Run("tap _table[2,0]._button"));
			Run("alert 0");
			// A random suffix keeps the new address unused across runs.
			var email = "hank" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
			Run("type _table[0,0].TextField " + email);
			Assert.Contains("Screen: SubscriptionsController", Run("tap _table[2,0]._button"));
			// Signing in through the service with the same password proves the account was created
			// with the typed name.
			Assert.Equal("Hank Hill", (await Service.Login(email, "password9")).Name);
		}

		[Fact]
		public void ForgotPassword_BlankAndInvalidEmailAlerts_ValidGoesBack()
		{
			OpenLogin();
			Run("tap _forgotPasswordButton");
			Assert.Contains("The email field has been left blank!", Run("tap _sendButton"));
			Run("alert 0");
			// An address with no domain part is expected to fail the format check rather than the
			// blank check.
			Run("type _emailEditText anna@");
			Assert.Contains("The email address you entered is invalid!", Run("tap _sendButton"));
			Run("alert 0");
			Run("type _emailEditText anna@example.com");
			// A valid address goes back to the login screen with no alert at all.
			var screen = Run("tap _sendButton");
			Assert.Contains("Screen: FacebookLoginController", screen);
			Assert.DoesNotContain("Alert:", screen);
		}

		[Fact]
		public async Task Subscriptions_UnpaidStoreAddsNothing_CurrentPlanTicked()
		{
			// A fresh user, so no earlier purchase is on the server.
			var email = await NewUser("Ivy");
			var user = await StoredUser(email, "password9", subscribed: false);
			Start();
			var screen = Run("menu 2 0");
			Assert.Contains("_6monthButton: button \"6 Months\"", screen);
			Assert.Contains("_annualButton: button \"Annual Plan\"", screen);
			// Without approved payments the purchase is expected to end in Oops, and the server
			// still holds no subscription for the user.
			Assert.Contains("Alert: \"Oops!\"", Run("tap _annualButton"));
			Assert.Null((await Service.ValidateSession(user.Id)).Subscription);
			Run("alert 0");

			SKPaymentQueue.TestApprovesPayments = true;   // this test's own payment goes through
			try {
				Assert.Contains("Screen: HomeController", Run("tap _annualButton"));
			} finally {
				SKPaymentQueue.TestApprovesPayments = false;
			}
			// The annual button bought the one-year product.
			Assert.Equal("com.alsavio.welrizo.oneyear", (await Service.ValidateSession(user.Id)).SubscriptionType);
			screen = Run("menu 2 0");
			// Both plans are disabled once one is current; only the annual button carries an
			// image, and the newline right after (disabled) proves the six-month line has none.
			Assert.Contains("_annualButton: button \"Annual Plan\" (disabled) with image", screen);
			Assert.Contains("_6monthButton: button \"6 Months\" (disabled)\n", screen);
		}

		[Fact]
		public async Task UserProfile_ShowsUserAndActivity_OpensItems_OwnerEditsBio()
		{
			// A seeded user whose profile already has a bio, a review and an added brand.
			var user = await StoredUser("ben@example.com", "password2");
			Start();
			Run("menu");
			var screen = Run("tap View.TableHeaderView/1");
			Assert.Contains("_nameLabel: \"Ben Carter\"", screen);
			Assert.Contains("_locationLabel: \"Austin, TX\"", screen);
			Assert.Contains("_descriptionLabel: \"Sourdough every weekend.\"", screen);
			Assert.Contains("_badgeStar: image", screen);
			Assert.Contains("Bar: left (button_menu.png), right \"Edit\"", screen);
			Assert.Contains("| \"Arrived frozen and perfect.\" | \"Reviewed Wild Alaskan Salmon\"", screen);
			// Row searches the profile dump saved before any navigation, so both rows are located
			// from the same screen even after going back.
			Assert.Contains("_productLabel: \"Wild Alaskan Salmon\"", Run("select _tableView " + Row(screen, "Reviewed Wild Alaskan Salmon")));
			Run("nav back");
			Assert.Contains("_brandLabel: \"Prairie Grain Co.\"", Run("select _tableView " + Row(screen, "Added Prairie Grain Co.")));
			Run("nav back");

			Run("tap _editDescriptionButton");
			Run("type _editDescriptionTextView Rye too.");
			Assert.Contains("_descriptionLabel: \"Rye too.\"", Run("tap _post"));
			// The bio belongs to a seeded user that other facts read, so it is written back even
			// if the check fails.
			try {
				Assert.Equal("Rye too.", (await Service.ValidateSession(user.Id)).Bio);
			} finally {
				await Service.UpdateBio(user.Id, "Sourdough every weekend.");
			}
			// For the owner the right bar button is Edit, and it opens the profile editor.
			Assert.Contains("Presented: EditProfileController", Run("nav right"));
		}

		[Fact]
		public async Task EditProfile_SavesFieldsAndPhotos_ServerErrorOops_CancelCloses()
		{
			// The email and password change here, so a user of its own keeps the seeded logins
			// working.
			var email = await NewUser("Jo");
			await StoredUser(email, "password9");
			var photo = Path.GetTempFileName();
			// The same temp file is given before each of the two photo buttons is tapped.
			File.WriteAllBytes(photo, Photo(7));
			Start();
			Assert.Contains("_table[0,0]: \"Email\" | text field \"" + email + "\"", Run("menu 2 1"));
			Run("type _table[0,0].TextField new" + email);
			Run("type _table[1,0].TextField password10");
			Run("type _table[2,0].TextField Ogden");
			Run("type _table[2,1].TextField UT");
			Run("photo " + photo);
			Run("tap _table[3,0]._button");
			Run("photo " + photo);
			Run("tap _table[4,0]._button");
			// Saving with the right bar button is expected to close the editor.
			Assert.DoesNotContain("EditProfileController", Run("nav right"));
			Assert.Contains("button \"Jo\"", Run("menu"));
			File.Delete(photo);
			// Logging in with the new email and password proves both were saved; the location
			// comes back as city and state joined by a comma, and both photos have URLs.
			var saved = await Service.Login("new" + email, "password10");
			Assert.Equal("Jo", saved.Name);
			Assert.Equal("Ogden, UT", saved.Location);
			Assert.NotNull(saved.ThumbnailUrl);
			Assert.NotNull(saved.CoverPhotoUrl);

			Run("menu 2 1");
			// Another existing user's email makes the save fail with Oops; the left button then
			// closes the editor without saving.
			Run("type _table[0,0].TextField anna@example.com");
			Assert.Contains("Alert: \"Oops!\"", Run("nav right"));
			Run("alert 0");
			Assert.DoesNotContain("EditProfileController", Run("nav left"));
		}

		[Fact]
		public async Task Settings_SwitchSetsPrivacy_LogOutForgetsTheUser()
		{
			var email = await NewUser("Kim");
			var user = await StoredUser(email, "password9");
			Start();
			Run("menu");
			// The switch starts on; turning it off is expected to set Private on the server.
			Assert.Contains("_switch: switch on", Run("tap View.TableHeaderView/2"));
			Run("switch _switch off");
			Assert.True((await Service.ValidateSession(user.Id)).Private);
			Assert.Contains("Screen: HomeController", Run("tap _logoutButton"));

			// After a stop the settings on disk hold no user, so the next launch shows no name in
			// the menu.
			Simulator.Stop();
			Assert.Null(new AppleSettings().User);
			Start();
			Assert.DoesNotContain("button \"Kim\"", Run("menu"));
		}
	}
}
