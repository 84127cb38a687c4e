using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	[Register ("SelectBrandController")]
	partial class SelectBrandController
	{
		[Outlet]
		private MonoTouch.UIKit.UISearchBar _searchBar { get; set; }

		[Outlet]
		private MonoTouch.UIKit.UITableView _tableView { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (_searchBar != null) {
				_searchBar.Dispose ();
				_searchBar = null;
			}

			if (_tableView != null) {
				_tableView.Dispose ();
				_tableView = null;
			}
		}
	}
}
