/*
 * Shows news posts in a table, one post per section, and opens a post's website when its row is
 * tapped. Each time the view appears, the controller awaits NewsViewModel.LoadNews and then
 * reloads the table. The nested TableSource reads News from the NewsViewModel it resolves itself
 * and fills NewsCell rows from it. Load failures are logged and shown as an alert instead of being
 * thrown.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
    [Register("NewsController")]
    public class NewsController : BaseController
    {
        private readonly NewsViewModel _newsViewModel = ServiceContainer.Resolve<NewsViewModel>();

        public NewsController (IntPtr handle) : base (handle, null, false)
        {
            Title = "WelriZo News";
        }

        [Outlet] UITableView _tableView { get; set; }

        public override void ViewDidLoad ()
        {
            base.ViewDidLoad ();
            View.BackgroundColor = Theme.BackgroundGray;
            _tableView.BackgroundView = new UIView(){BackgroundColor = Theme.BackgroundGray};
            _tableView.Source = new TableSource();

            // On iOS 7 the table moves 10 points in from the left and gets 20 narrower, leaving 10
            // on each side. It also moves up 22 and grows 22 taller, so its bottom edge stays
            // where it was.
            if (Helpers.IsiOS7) {
                var frame = _tableView.Frame;
                frame.X = 10;
                frame.Y -= 22;
                frame.Width -= 20;
                frame.Height += 22;
                _tableView.Frame = frame;
            }
        }
        
        /// <summary>
        /// This runs on every appearance, so news is fetched again each time. Because the method is
        /// async void, the catch here is the only place an exception from LoadNews is handled.
        /// ReloadData runs only after a load succeeds.
        /// </summary>
        public override async void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear (animated);

            try {
                await _newsViewModel.LoadNews ();
                _tableView.ReloadData ();
            } catch (Exception ex) {
                Logger.Log("Error loading News", ex);
                var alert = new UIAlertView (string.Empty, "Oops, something went wrong!", null, "Ok");
                alert.Show ();
            }
        }

        private void ReleaseDesignerOutlets()
        {
            if (_tableView != null) {
                _tableView.Dispose ();
                _tableView = null;
            }
        }



        private class TableSource : UITableViewSource
        {
            private const string CellName = "NewsCell";

            private readonly NewsViewModel _newsViewModel = ServiceContainer.Resolve<NewsViewModel>();


            /// <summary>
            /// Each post is its own section with a single row. A null News array gives an empty
            /// table.
            /// </summary>
            public override int NumberOfSections (UITableView tableView)
            {
                return _newsViewModel.News == null ? 0 : _newsViewModel.News.Length;
            }

            public override int RowsInSection (UITableView tableView, int section)
            {
                return 1;
            }

            public override float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
            {
                return 328f;
            }

            public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
            {
                // The section index picks the post. Cells are dequeued under the NewsCell
                // identifier and refreshed through NewsCell.Update.
                var news = _newsViewModel.News[indexPath.Section];
                var cell = tableView.DequeueReusableCell (CellName) as NewsCell;
                cell.BackgroundView = new UIImageView() { Image = Theme.RowTop };
                cell.Update(news);
                return cell;
            }

            public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
            {
                var cell = tableView.CellAt (indexPath) as NewsCell;
                try {
                    UIApplication.SharedApplication.OpenUrl( NSUrl.FromString(cell.Website));
                } catch (Exception ex) {
                    Logger.Log("Error opening Url", ex);
                    var alert = new UIAlertView ("Oops!", "Something went wrong, try again later.", null, "Ok");
                    alert.Show ();
                }
                // The selection is cleared whether or not the URL opened.
                cell.Selected = false;
            }
        }
    }
}
