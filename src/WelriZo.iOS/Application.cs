using System;
using WelriZo.Core.ViewModels;
using WelriZo.Core;
using WelriZo.Core.API;
using WelriZo.Core.Data;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.FacebookConnect;

namespace WelriZo.iOS
{
	public class Application
	{

		// This is the main entry point of the application.
		static void Main (string[] args)
		{
			// if you want to use a different Application Delegate class from "AppDelegate"
			// you can specify it here.
			UIApplication.Main (args, null, "AppDelegate");
		}
	}

	[Register("AppDelegate")]
	public class AppDelegate : UIApplicationDelegate
	{
		public override UIWindow Window { get; set; }

		public override bool FinishedLaunching (UIApplication application, NSDictionary launchOptions)
		{
			Console.WriteLine ("chhhhhhhhh1");

			// T is inferred as UIWindow, and the value Window holds at this moment is the one
			// captured.
			ServiceContainer.Register (Window);
			ServiceContainer.Register<ISettings>(new AppleSettings ());
			ServiceContainer.Register<IWebService> (new WelriZoWebService ());
			ServiceContainer.Register<IFacebookService> (new AppleFacebookService ());
			// Type-only registrations are constructed on first Resolve, not here.
			ServiceContainer.Register<ImageCache> ();
			ServiceContainer.Register<PurchaseService> ();
			ServiceContainer.Register<iTunesServer> ();
			ServiceContainer.Register<IToastService> (new ToastService ());

			Console.WriteLine ("chhhhhhhhh2");

			// Order within this list is free, but every type must be registered before the first
			// Resolve. View model field initializers resolve other services when they are
			// constructed.
			ServiceContainer.Register<LoginViewModel> ();
			ServiceContainer.Register<BrandViewModel> ();
			ServiceContainer.Register<ProductViewModel> ();
			ServiceContainer.Register<UserViewModel> ();
			ServiceContainer.Register<SearchViewModel> ();
			ServiceContainer.Register<NewsViewModel> ();
			ServiceContainer.Register<RateProductViewModel> ();
			ServiceContainer.Register<FeedbackViewModel> ();
			ServiceContainer.Register<FlagViewModel> ();
            
			Theme.Apply ();

			Console.WriteLine ("chhhhhhhhh3");

			return true;
		}



		public override bool OpenUrl (UIApplication application, NSUrl url, string sourceApplication, NSObject annotation)
		{
			// We need to properly handle activation of the application with regards to SSO
			//  (e.g., returning from iOS 6.0 authorization dialog or from fast app switching).
			return FBAppCall.HandleOpenURL (url, sourceApplication);
		}
	}
}
