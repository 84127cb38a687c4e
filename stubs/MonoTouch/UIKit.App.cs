// Stand-in for MonoTouch.UIKit (iOS UIKit), part 7: the application, its delegate, storyboards and segues.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	public class UIApplicationDelegate : NSObject
	{
		public virtual UIWindow Window { get; set; }
		public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) { return true; }
		public virtual bool OpenUrl(UIApplication application, NSUrl url, string sourceApplication, NSObject annotation) { return false; }
	}

	/// <summary>
	/// The application. What it shows besides its window is kept here for the simulator: the alert views and action
	/// sheets shown (Alerts, the last is on top) and every URL opened (OpenedUrls).
	/// </summary>
	public partial class UIApplication : UIResponder
	{
		public static readonly NSString DidBecomeActiveNotification = new NSString("UIApplicationDidBecomeActiveNotification");

		UIApplication() { }

		public static UIApplication SharedApplication { get; } = new UIApplication();

		/// <summary>The main loop's context (set by the simulator); BeginInvokeOnMainThread posts to it.</summary>
		internal static SynchronizationContext MainContext { get; set; }

		public UIApplicationDelegate Delegate { get; internal set; }
		public UIWindow KeyWindow { get; internal set; }

		/// <summary>Alert views and action sheets on screen, in the order shown (lock it to read).</summary>
		internal readonly List<UIAlertBase> Alerts = new List<UIAlertBase>();
		/// <summary>Every URL the app opened, in order (lock it to read).</summary>
		internal readonly List<string> OpenedUrls = new List<string>();

		/// <summary>Records the URL (no other app runs here) and answers that it was opened.</summary>
		public bool OpenUrl(NSUrl url)
		{
			if (url == null)
				return false;
			lock (OpenedUrls)
				OpenedUrls.Add(url.AbsoluteString);
			return true;
		}

		public static class Notifications
		{
			public static NSObject ObserveDidBecomeActive(EventHandler<NSNotificationEventArgs> handler)
			{
				return NSNotificationCenter.DefaultCenter.AddObserver(DidBecomeActiveNotification, n => handler(null, new NSNotificationEventArgs()));
			}
		}

		/// <summary>Runs the app: the simulator (issue 5) when this library has it, else only the launch.</summary>
		public static void Main(string[] args, string principalClassName, string delegateClassName)
		{
			var handled = false;
			RunSimulator(args, delegateClassName, ref handled);
			if (!handled)
			{
				Launch(delegateClassName);
				Console.Error.WriteLine("UIApplication.Main: launched; this stand-in has no simulator loop yet.");
			}
		}

		/// <summary>The simulator's main loop and commands (README.md "Simulator commands"), written in another file of this library.</summary>
		static partial void RunSimulator(string[] args, string delegateClassName, ref bool handled);

		/// <summary>
		/// Launches as iOS does: the delegate registered as <paramref name="delegateClassName"/>, a window set as its Window,
		/// the initial controller of the storyboard Info.plist names (UIMainStoryboardFile) as the window's root,
		/// FinishedLaunching, the window shown, then DidBecomeActive.
		/// </summary>
		internal static UIApplicationDelegate Launch(string delegateClassName)
		{
			var type = Registrar.Find(delegateClassName, typeof(UIApplicationDelegate));
			if (type == null)
				throw new InvalidOperationException("No UIApplicationDelegate registered as '" + delegateClassName + "'");
			var app = SharedApplication;
			var appDelegate = (UIApplicationDelegate)Activator.CreateInstance(type);
			app.Delegate = appDelegate;
			var window = new UIWindow(UIScreen.MainScreen.Bounds);
			appDelegate.Window = window;
			var storyboardName = NSBundle.MainBundle.InfoDictionary["UIMainStoryboardFile"];
			if (storyboardName != null)
				window.RootViewController = UIStoryboard.FromName(storyboardName.ToString(), null).InstantiateInitialViewController();
			appDelegate.FinishedLaunching(app, new NSDictionary());
			(appDelegate.Window ?? window).MakeKeyAndVisible();
			NSNotificationCenter.DefaultCenter.PostNotificationName(DidBecomeActiveNotification, app);
			return appDelegate;
		}
	}

	/// <summary>Finds classes by their [Register] name (else their class name) in the loaded assemblies.</summary>
	internal static class Registrar
	{
		static readonly Dictionary<string, Type> Found = new Dictionary<string, Type>();

		internal static Type Find(string name, Type baseType)
		{
			lock (Found)
			{
				Type type;
				var key = baseType.FullName + "/" + name;
				if (Found.TryGetValue(key, out type))
					return type;
				var candidates = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => !a.IsDynamic)
					.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
					.Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract)
					.ToList();
				type = candidates.FirstOrDefault(t => { var r = t.GetCustomAttribute<RegisterAttribute>(false); return r != null && r.Name == name; })
					?? candidates.FirstOrDefault(t => t.Name == name);
				return Found[key] = type;
			}
		}
	}

	/// <summary>
	/// A storyboard. Controllers are made by their (IntPtr) constructor and see the storyboard from it on.
	/// What the storyboard file holds (scenes, views and outlets, root relationships, segues, prototypes) is read by
	/// the storyboard loader (issue 5) through the partial methods at the end; without it a controller is found by its
	/// [Register] name or class name and gets a plain view.
	/// </summary>
	public partial class UIStoryboard : NSObject
	{
		[ThreadStatic] static UIStoryboard _instantiating;
		[ThreadStatic] static string _instantiatingIdentifier;

		UIStoryboard(string name) { Name = name; }

		internal string Name { get; private set; }

		/// <summary>The storyboard and scene whose controller is being constructed on this thread.</summary>
		internal static UIStoryboard Instantiating { get { return _instantiating; } }
		internal static string InstantiatingIdentifier { get { return _instantiatingIdentifier; } }
		/// <summary>Called by the controller's constructor: controllers it makes in turn are not the scene's.</summary>
		internal static void Instantiated() { _instantiating = null; _instantiatingIdentifier = null; }

		public static UIStoryboard FromName(string name, NSBundle storyboardBundleOrNil)
		{
			var storyboard = new UIStoryboard(name);
			storyboard.Load();
			return storyboard;
		}

		public UIViewController InstantiateInitialViewController()
		{
			string identifier = null;
			InitialIdentifier(ref identifier);
			return identifier == null ? null : InstantiateViewController(identifier);
		}

		public UIViewController InstantiateViewController(string identifier)
		{
			Type type = null;
			ResolveClass(identifier, ref type);
			type = type ?? Registrar.Find(identifier, typeof(UIViewController));
			if (type == null)
				throw new InvalidOperationException("Storyboard (" + Name + ") doesn't contain a view controller with identifier '" + identifier + "'");

			var previous = _instantiating;
			var previousIdentifier = _instantiatingIdentifier;
			_instantiating = this;
			_instantiatingIdentifier = identifier;
			UIViewController controller;
			try
			{
				var withHandle = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr) }, null);
				controller = (UIViewController)(withHandle != null ? withHandle.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(type, true));
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			finally
			{
				_instantiating = previous;
				_instantiatingIdentifier = previousIdentifier;
			}
			Connect(controller);
			return controller;
		}

		internal void LoadView(UIViewController controller) { LoadSceneView(controller); }

		internal UIStoryboardSegue CreateSegue(UIViewController source, string identifier)
		{
			UIStoryboardSegue segue = null;
			FindSegue(source, identifier, ref segue);
			return segue;
		}

		// ---- Filled by the storyboard loader (issue 5) ----

		/// <summary>Reads the storyboard file (Name + ".storyboard" in the app's folder).</summary>
		partial void Load();
		/// <summary>The identifier of the initial scene.</summary>
		partial void InitialIdentifier(ref string identifier);
		/// <summary>The scene's customClass.</summary>
		partial void ResolveClass(string identifier, ref Type type);
		/// <summary>After construction: relationships (a navigation controller's root controller).</summary>
		partial void Connect(UIViewController controller);
		/// <summary>Sets controller.View (with the setter) to the scene's view and connects its outlets, search display controller, prototypes and actions.</summary>
		partial void LoadSceneView(UIViewController controller);
		/// <summary>The segue from the source's scene with that identifier, its destination instantiated.</summary>
		partial void FindSegue(UIViewController source, string identifier, ref UIStoryboardSegue segue);
	}

	public class UIStoryboardSegue : NSObject
	{
		public UIStoryboardSegue(string identifier, UIViewController source, UIViewController destination)
		{
			Identifier = identifier;
			SourceViewController = source;
			DestinationViewController = destination;
		}

		public string Identifier { get; private set; }
		public UIViewController SourceViewController { get; private set; }
		public UIViewController DestinationViewController { get; private set; }

		/// <summary>The storyboard's kind: "push" or "modal".</summary>
		internal string Kind { get; set; }

		/// <summary>A push onto the source's navigation controller, else (or for "modal") a modal presentation.</summary>
		public virtual void Perform()
		{
			var navigation = SourceViewController.NavigationController;
			if (Kind == "modal" || navigation == null)
				SourceViewController.PresentViewController(DestinationViewController, true, null);
			else
				navigation.PushViewController(DestinationViewController, true);
		}
	}
}

namespace MonoTouch.UIKit
{
	/// <summary>What the simulator sees of a mail or social composer on top.</summary>
	internal interface IComposer
	{
		/// <summary>What it would send, a line each.</summary>
		string[] Lines { get; }
		/// <summary>The user sends (or posts) or cancels.</summary>
		void SimulateFinish(bool send);
	}
}
