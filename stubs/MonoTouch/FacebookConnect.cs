// Stand-in for MonoTouch.FacebookConnect (the Facebook SDK, a sign-in service): signs in as the profile in the JSON file named by $WELRIZO_FACEBOOK_PROFILE; without one, login fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using MonoTouch.Foundation;

namespace MonoTouch.FacebookConnect
{
	public enum FBSessionState { Created, CreatedTokenLoaded, CreatedOpening, Open, OpenTokenExtended, ClosedLoginFailed, Closed }
	public enum FBWebDialogResult { DialogCompleted, DialogNotCompleted }

	public delegate void FBSessionStateHandler(FBSession session, FBSessionState status, NSError error);
	public delegate void FBRequestHandler(FBRequestConnection connection, NSObject result, NSError error);
	public delegate void FBDialogAppCallCompletionHandler(FBAppCall call, NSDictionary results, NSError error);
	public delegate void FBWebDialogHandler(FBWebDialogResult result, NSUrl resultUrl, NSError error);

	/// <summary>A user's Graph object: string fields, nested objects (e.g. "location") as FBGraphObject.</summary>
	public class FBGraphObject : NSMutableDictionary
	{
		/// <summary>
		/// Numbers, booleans and arrays become strings here (arrays as JSON text) and JSON null
		/// becomes an empty string, where the SDK's graph objects keep numbers and arrays as such.
		/// </summary>
		internal static FBGraphObject FromJson(JsonObject json)
		{
			var graph = new FBGraphObject();
			foreach (var field in json)
				graph.Add(new NSString(field.Key), field.Value is JsonObject
					? FromJson((JsonObject)field.Value)
					: (NSObject)new NSString(field.Value == null ? string.Empty : field.Value is JsonValue ? field.Value.ToString() : field.Value.ToJsonString()));
			return graph;
		}
	}

	/// <summary>Opening signs in with the profile file of $WELRIZO_FACEBOOK_PROFILE (State Open), else fails (ClosedLoginFailed with an error).</summary>
	public class FBSession : NSObject
	{
		/// <summary>
		/// The permissions are ignored here; the SDK asks the user for them when the session opens.
		/// </summary>
		public FBSession(string[] permissions) { State = FBSessionState.Created; }

		public static FBSession ActiveSession { get; set; }

		public FBSessionState State { get; private set; }
		public bool IsOpen { get { return State == FBSessionState.Open || State == FBSessionState.OpenTokenExtended; } }
		internal FBGraphObject Profile { get; private set; }

		public void Open(FBSessionStateHandler handler)
		{
			string problem;
			Profile = ReadProfile(out problem);
			State = Profile != null ? FBSessionState.Open : FBSessionState.ClosedLoginFailed;
			var error = Profile != null ? null : new NSError("com.facebook.sdk", 2, problem);
			var state = State;
			if (handler != null)
				PostToMain(() => handler(this, state, error));
		}

		public void CloseAndClearTokenInformation() { State = FBSessionState.Closed; Profile = null; }

		static FBGraphObject ReadProfile(out string problem)
		{
			problem = null;
			var path = Environment.GetEnvironmentVariable("WELRIZO_FACEBOOK_PROFILE");
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				problem = "Facebook login failed: no Facebook account is set up on this device.";
				return null;
			}
			try
			{
				return FBGraphObject.FromJson((JsonObject)JsonNode.Parse(File.ReadAllText(path)));
			}
			catch (Exception ex)
			{
				problem = "Facebook login failed: " + ex.Message;
				return null;
			}
		}
	}

	public class FBRequestConnection : NSObject { }

	/// <summary>Graph requests: "me" answers the open session's profile, else an error.</summary>
	public class FBRequest : NSObject
	{
		FBRequest() { }

		public static FBRequest ForMe { get { return new FBRequest(); } }

		public FBRequestConnection Start(FBRequestHandler handler)
		{
			var connection = new FBRequestConnection();
			var session = FBSession.ActiveSession;
			var profile = session != null && session.IsOpen ? session.Profile : null;
			var error = profile != null ? null : new NSError("com.facebook.sdk", 5, "The Facebook session is not open.");
			if (handler != null)
				PostToMain(() => handler(connection, profile, error));
			return connection;
		}
	}

	public class FBAppCall : NSObject
	{
		/// <summary>
		/// Always false here; the SDK returns true for a URL it handles.
		/// </summary>
		public static bool HandleOpenURL(NSUrl url, string sourceApplication) { return false; }
		public static void HandleDidBecomeActive(FBSession session) { }
	}

	public class FBShareDialogParams : NSObject
	{
		public NSUrl Link { get; set; }
		public NSUrl Picture { get; set; }
		public string LinkDescription { get; set; }
	}

	/// <summary>The native share dialog needs the Facebook app, which is not installed here.</summary>
	public class FBDialogs : NSObject
	{
		public static bool CanPresentShareDialog(FBShareDialogParams shareParams) { return false; }

		public static FBAppCall PresentShareDialog(FBShareDialogParams shareParams, NSDictionary clientState, FBDialogAppCallCompletionHandler handler)
		{
			if (handler != null)
				PostToMain(() => handler(null, null, new NSError("com.facebook.sdk", 11, "The Facebook app is not installed.")));
			return null;
		}
	}

	/// <summary>The feed dialog: its parameters are kept (Feeds) and it completes.</summary>
	public class FBWebDialogs : NSObject
	{
		internal static readonly List<NSDictionary> Feeds = new List<NSDictionary>();

		public static void PresentFeedDialogModally(FBSession session, NSDictionary parameters, FBWebDialogHandler handler)
		{
			lock (Feeds)
				Feeds.Add(parameters);
			if (handler != null)
				PostToMain(() => handler(FBWebDialogResult.DialogCompleted, null, null));
		}
	}
}
