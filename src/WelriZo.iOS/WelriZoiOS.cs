/*
 * Holds three iOS pieces: a screen that invites friends by mail or a Facebook post, an About
 * screen built from a fixed two-section table, and a Facebook-backed login and sharing service.
 * The two controllers style their designer outlets in ViewDidLoad and wire taps to system
 * composers or external URLs. The service keeps one FBSession that it also sets as the active
 * session. Login resolves a Task<User> from the session callback and then a profile request.
 * Logout and a failed login replace that session with a fresh one so the next Login starts clean.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using MonoTouch.CoreAnimation;
using MonoTouch.CoreGraphics;
using MonoTouch.Dialog;
using MonoTouch.FacebookConnect;
using MonoTouch.Foundation;
using MonoTouch.MessageUI;
using MonoTouch.Social;
using MonoTouch.StoreKit;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
	[Register("InviteController")]
	public class InviteController : BaseController
	{
		const string Subject = "Find WelriZo";
		const string Text = "Here's a new mobile app I'm using that you will love! It's called \"Find WelriZo\": The JALDEZA Shopping Guide to the Highest Quality Foods Available. \n\nDownload it from iTunes here: ";

		[Outlet]
		UIButton _inviteEmail { get; set; }

		[Outlet]
		UIButton _inviteFacebook { get; set; }

		[Outlet]
		UIImageView _shareImage { get; set; }

		[Outlet]
		UILabel _textLabel { get; set; }

		[Outlet]
		UILabel _titleLabel { get; set; }

		public InviteController(IntPtr handle) : base(handle)
		{
			Title = "Invite Friends";
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			_titleLabel.TextColor = _textLabel.TextColor = Theme.LightGray;
			_titleLabel.Font = Theme.BoldLargeFont;
			_textLabel.Font = Theme.RegularMediumFont;
			_inviteFacebook.SetBackgroundImage(Theme.FacebookButton, UIControlState.Normal);
			_inviteEmail.SetBackgroundImage(Theme.EmailButton, UIControlState.Normal);

			// On iOS 7 the share image is pushed down 44 points.
			if (Helpers.IsiOS7)
			{
				var f = _shareImage.Frame;
				f.Y += 44;
				_shareImage.Frame = f;
			}

			// The mail composer is only built after CanSendMail confirms an account exists;
			// otherwise the user just gets an alert.
			_inviteEmail.TouchUpInside += (sender, e) =>
			{
				if (MFMailComposeViewController.CanSendMail)
				{
					var controller = new ComposeEmailController();
					controller.SetSubject(Subject);
					// Passing false sends the invite text and link as plain text rather than HTML.
					controller.SetMessageBody(Text + "http://bit.ly/1clGSTH", false);
					PresentViewController(controller, true, null);
				}
				else
					new UIAlertView("Sorry!", "You don't have email setup.", null, "Ok").Show();
			};

			_inviteFacebook.TouchUpInside += (sender, e) =>
			{
				var composer = SLComposeViewController.FromService(SLServiceKind.Facebook);
				composer.SetInitialText(Text + "http://bit.ly/1clGSTH");
				PresentViewController(composer, true, null);
			};
		}

		/// <summary>
		/// Every outlet is null-checked before being disposed and cleared, so running this again
		/// does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (_inviteEmail != null)
			{
				_inviteEmail.Dispose();
				_inviteEmail = null;
			}
			if (_inviteFacebook != null)
			{
				_inviteFacebook.Dispose();
				_inviteFacebook = null;
			}
			if (_textLabel != null)
			{
				_textLabel.Dispose();
				_textLabel = null;
			}
			if (_titleLabel != null)
			{
				_titleLabel.Dispose();
				_titleLabel = null;
			}
			if (_shareImage != null)
			{
				_shareImage.Dispose();
				_shareImage = null;
			}
		}
	}

	[Register("AboutController")]
	public class AboutController : BaseController
	{
		[Outlet]
		UITableView _tableView { get; set; }

		public AboutController(IntPtr handle) : base(handle)
		{
			Title = "About";
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			View.BackgroundColor = Theme.BackgroundGray;

			_tableView.Source = new TableSource();

			_tableView.BackgroundView = new UIView { BackgroundColor = Theme.BackgroundGray };

			// On iOS 7 the table is inset 10 points on each side (X=10, width minus 20). It is
			// moved up 22 and made 22 taller, so its bottom edge stays where it was.
			if (Helpers.IsiOS7)
			{
				var f = _tableView.Frame;
				f.X = 10;
				f.Y -= 22;
				f.Width -= 20;
				f.Height += 22;
				_tableView.Frame = f;
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (_tableView != null)
			{
				_tableView.Dispose();
				_tableView = null;
			}
		}

		/// <summary>
		/// The row counts, cell identifiers, heights and tap handling are each hard-coded per
		/// section and row, so adding or moving a row means changing all of these methods together.
		/// </summary>
		class TableSource : UITableViewSource
		{
			public override float GetHeightForFooter(UITableView tableView, int section)
			{
				return 7;
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
			{
				// The section and row select a prototype cell identifier, so the layout of each
				// row lives in the storyboard under these ids.
				var id = string.Empty;

				switch (indexPath.Section)
				{
					case 0:
						switch (indexPath.Row)
						{
							case 0: id = "AboutTextCell"; break;
							case 1: id = "AboutCell"; break;
						}
						break;
					case 1:
						switch (indexPath.Row)
						{
							case 0: id = "VersionCell"; break;
							case 1: id = "TermsCell"; break;
							case 2: id = "PrivacyCell"; break;
						}
						break;
				}

				var cell = tableView.DequeueReusableCell(id);
				cell.TextLabel.Font = Theme.BoldMediumFont;
				cell.TextLabel.TextColor = Theme.LightGray;
				cell.TextLabel.BackgroundColor = UIColor.White;

				// Section 0 rows share a text background. Section 1 uses top, middle and bottom
				// images so its three rows look like one grouped block.
				switch (indexPath.Section)
				{
					case 0:
						cell.BackgroundView = new UIImageView { Image = Theme.RowTextInput };
						break;
					case 1:
						switch (indexPath.Row)
						{
							case 0:
								cell.BackgroundView = new UIImageView { Image = Theme.RowTop };
								cell.DetailTextLabel.TextColor = Theme.LightGray;
								// The version row shows the CFBundleVersion value read from the
								// app's Info.plist.
								cell.DetailTextLabel.Text = NSBundle.MainBundle.InfoDictionary[new NSString("CFBundleVersion")].ToString();
								cell.DetailTextLabel.BackgroundColor = UIColor.White;
								break;
							case 1:
								cell.BackgroundView = new UIImageView { Image = Theme.RowMiddle };
								// Only the two link rows get a pressed background, because only
								// they react in RowSelected.
								cell.SelectedBackgroundView = new UIImageView { Image = Theme.RowMiddlePress };
								break;
							case 2:
								cell.BackgroundView = new UIImageView { Image = Theme.RowBottom };
								cell.SelectedBackgroundView = new UIImageView { Image = Theme.RowBottomPress };
								break;
						}
						break;
				}

				return cell;
			}

			public override float GetHeightForRow(UITableView tableView, NSIndexPath indexPath)
			{
				// Worked values: section 0 row 0 is 920 points tall, section 0 row 1 is 730, and
				// every row in section 1 is 44.
				switch (indexPath.Section)
				{
					case 0:
						switch (indexPath.Row)
						{
							case 0: return 920;
							default: return 730;
						}
					default: return 44;
				}
			}

			public override int NumberOfSections(UITableView tableView)
			{
				return 2;
			}

			public override int RowsInSection(UITableView tableview, int section)
			{
				switch (section)
				{
					case 0: return 2;
					case 1: return 3;
					default: return 0;
				}
			}

			/// <summary>
			/// Terms and privacy rows hand their URL to the system to open outside the app. Every
			/// tapped row, including the ones that do nothing, is deselected at once so it does not
			/// stay highlighted.
			/// </summary>
			public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
			{
				switch (indexPath.Section)
				{
					case 1:
						switch (indexPath.Row)
						{
							case 1:
								var terms = "http://guide.example/terms/";
								UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(terms));
								break;
							case 2:
								var privacy = "http://guide.example/privacy/";
								UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(privacy));
								break;
						}
						break;
				}
				tableView.DeselectRow(indexPath, false);
			}
		}
	}
	
	public class AppleFacebookService : IFacebookService
	{
		/// <summary>
		/// Every new session asks for these permissions, and user_location is what later supplies
		/// the city and state.
		/// </summary>
		private static string[] _permissions = new string[] {"email", "user_location"};
		private FBSession _session;
		private readonly IWebService _service = ServiceContainer.Resolve<IWebService>();

		public AppleFacebookService()
		{
			_session = new FBSession(_permissions);
			// The session is also made the active session, which Share relies on for the web feed
			// dialog.
			FBSession.ActiveSession = _session;

			// The handler reads _session each time it runs, so it always acts on whichever session
			// replaced the first one.
			UIApplication.Notifications.ObserveDidBecomeActive((sender, e) => 
			{ 
				FBAppCall.HandleDidBecomeActive(_session);
			});
		}

		public Task<User> Login()
		{
			var loginSource = new TaskCompletionSource<User>();

			try
			{
				// A session that is already open, or has a cached token, skips the login step and
				// goes straight to fetching the profile.
				if (_session.IsOpen && (_session.State == FBSessionState.CreatedTokenLoaded || _session.State == FBSessionState.Open))
				{
					OnLoginSucceeded(loginSource);
				}
				else
				{
					_session.Open((session, status, error) => 
						{
							switch (status)
							{
								case FBSessionState.Open:
									OnLoginSucceeded(loginSource);
									break;
								// After a failed login the session is disposed and replaced, so a
								// later Login call opens a new session.
								case FBSessionState.ClosedLoginFailed:
									_session.Dispose();
									FBSession.ActiveSession = _session = new FBSession(_permissions);
									OnLoginFailed(loginSource, error);
									break;
							}
						});
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error in Login: " + ex);
				loginSource.SetException(ex);
			}
			return loginSource.Task;
		}

		public void Logout()
		{
			// The cached token is cleared before disposal, and a fresh session is installed so
			// Login works again afterwards.
			_session.CloseAndClearTokenInformation();
			_session.Dispose();
			FBSession.ActiveSession = _session = new FBSession(_permissions);
		}

		public void Share(string name, string url, string photoUrl, string description)
		{
			// http://developers.facebook.com/docs/guides/dialogs/
			var feedParameters = new NSMutableDictionary();
			var shareParameters = new FBShareDialogParams();
			if (!string.IsNullOrEmpty(description))
			{
				feedParameters.Add(new NSString("description"), new NSString(description));
				shareParameters.LinkDescription = description;
			}
			if (!string.IsNullOrEmpty(url))
			{
				if (!url.StartsWith("http://") && !url.StartsWith("https://"))
					url = "http://" + url;
				feedParameters.Add(new NSString("link"), new NSString(url));
				shareParameters.Link = NSUrl.FromString(url);
			}
			// The picture is only added when no link was given, and a relative photo path is
			// prefixed with the web service's Domain.
			if (string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(photoUrl))
			{
				if (!photoUrl.StartsWith("http://") && !photoUrl.StartsWith("https://"))
					photoUrl = _service.Domain + photoUrl;
				feedParameters.Add(new NSString("picture"), new NSString(photoUrl));
				shareParameters.Picture = NSUrl.FromString(photoUrl);
			}

			// The native share dialog is used when it can be shown; otherwise the web feed dialog
			// opens on the active session. In both cases errors are only logged.
			if (FBDialogs.CanPresentShareDialog(shareParameters))
			{
				FBDialogs.PresentShareDialog(shareParameters, null, (call, results, error) => 
				{
					if(error != null) 
					{
						Logger.Log("Error with FeedDialog", error.LocalizedDescription);
					} 
				});
			}
			else
			{
				FBWebDialogs.PresentFeedDialogModally(FBSession.ActiveSession, feedParameters, (result, fbUrl, error) => 
				{
					if(error != null) 
					{ 
						Logger.Log("Error with FeedDialog", error.LocalizedDescription);
					} 
				});
			}
		}

		private void OnLoginSucceeded(TaskCompletionSource<User> loginSource)
		{
			// Requests the signed-in user's profile and completes the login task with either the
			// profile or an exception.
			var request = FBRequest.ForMe;
			request.Start((connection, result, error) => 
				{
					if (error != null)
					{
						Console.WriteLine("Error in OnLoginSucceeded:" + error.LocalizedDescription);
						loginSource.SetException(new Exception(error.LocalizedDescription));
					}
					else
					{
						var graphObject = result as FBGraphObject;
						string city = null, state = null;
						var location = graphObject[new NSString("location")] as FBGraphObject;
						if (location != null)
						{
							// The location name is split on commas: "Austin, Texas" gives city
							// "Austin" and state "Texas", while a name with no comma sets only the
							// city.
							var parts = location[new NSString("name")].ToString().Split(',');
							city = parts[0].Trim();
							if (parts.Length > 1)
								state = parts[1].Trim();
						}
						loginSource.SetResult(new User
						{
							FacebookId = graphObject[new NSString("id")].ToString(),
							Email = graphObject[new NSString("email")].ToString(),
							Name = graphObject[new NSString("name")].ToString(),
							City = city,
							State = state,
						});
					}
				});
		}

		/// <summary>
		/// Faults the login task with the error's description, or with "Unknown error" when no
		/// error object was supplied.
		/// </summary>
		private void OnLoginFailed(TaskCompletionSource<User> loginSource, NSError error)
		{
			if (error != null)
				loginSource.SetException(new Exception(error.LocalizedDescription));
			else
				loginSource.SetException(new Exception("Unknown error"));
		}
	}
}
