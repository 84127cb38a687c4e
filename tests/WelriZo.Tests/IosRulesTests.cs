/*
 * Checks that BaseController follows its view model's IsBusy changes only between ViewWillAppear
 * and ViewWillDisappear.
 */
using System;
using WelriZo.Core;
using WelriZo.Core.API;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using WelriZo.iOS;
using Xunit;

namespace WelriZo.Tests
{
	// Rules of the app's iOS classes that the jobs rest on, run on the iOS stand-in.
	public class IosRulesTests
	{
		/// <summary>
		/// It counts calls instead of updating views, so no real screen is needed.
		/// </summary>
		class BusyController : BaseController
		{
			public int Changes;
			/// <summary>
			/// NewsViewModel is passed as the view model type, which is why the test registers one
			/// first.
			/// </summary>
			public BusyController() : base(IntPtr.Zero, typeof(NewsViewModel), false) { }
			protected override void OnIsBusyChanged(object sender, EventArgs e) { Changes++; }
		}

		[Fact]
		public void BaseController_RaisesOnIsBusyChangedForItsViewModelWhileShown()
		{
			ServiceContainer.Register<IWebService>(new WelriZoWebService());
			var news = new NewsViewModel();
			ServiceContainer.Register(news);
			var controller = new BusyController();
			news.IsBusy = true;
			controller.ViewWillAppear(false);
			news.IsBusy = false;
			controller.ViewWillDisappear(false);
			news.IsBusy = true;
			// Of the three changes, only the one between appear and disappear counts: nothing is
			// subscribed before the view appears, and the handler is removed on disappear.
			Assert.Equal(1, controller.Changes);
		}
	}
}
