using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core.ViewModels;
using WelriZo.Core;
using MonoTouch;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
	[Register ("GuideController")]
	partial class GuideController
	{
		[Outlet]
		MonoTouch.UIKit.UITableView _tableView { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (_tableView != null) {
				_tableView.Dispose ();
				_tableView = null;
			}
		}
	}
}
