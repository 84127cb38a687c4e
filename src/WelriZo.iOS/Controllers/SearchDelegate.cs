/*
 * Drives a custom results table from a search bar. Each change to the search text is written to
 * the search view model and starts a new search, cancelling the one before it. When a search
 * finishes, the results table is reloaded and faded in. The search display controller's own
 * results table is kept hidden, so the table passed to the constructor is the only one shown. On
 * iOS 7 the search bar slides up 44 points when searching begins and back down when it ends, and
 * in category mode the results table moves with it, so these two callbacks must stay paired.
 */
#region Using Directives

using System;
using System.Threading;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.ViewModels;
using System.Drawing;

#endregion

namespace WelriZo.iOS
{
    public class SearchDelegate : UISearchDisplayDelegate
	{
        /// <summary>
        /// Category mode changes the content offset used for results and, on iOS 7, also moves and
        /// resizes the results table along with the search bar.
        /// </summary>
        private readonly bool _isCategory = false;
        private readonly SearchViewModel _searchViewModel;
        private readonly UITableView _searchResults;
        /// <summary>
        /// Token source for the search in flight; it is replaced on each Search call after the
        /// previous one is cancelled.
        /// </summary>
        private CancellationTokenSource _cancellationSource;
        /// <summary>
        /// Tracks whether the results table has been faded in, so the fade-in runs only once per
        /// search session; WillEndSearch resets it.
        /// </summary>
        private bool _resultsVisible = false;
        private UIView _popUp;
        private UIActivityIndicatorView _spinner;
        /// <summary>
        /// Content offset applied to the results table when searching begins and after each reload:
        /// 360 points by default, 174 in category mode.
        /// </summary>
        private readonly PointF _offset = new PointF(0f, 360);
        private UISearchDisplayController _searchController;

        public event EventHandler SearchStarted;

		public SearchDelegate(UITableView searchResults, bool isCategory, SearchViewModel searchViewModel = null, UIView popUp = null, UIActivityIndicatorView spinner = null)
		{
			_searchResults = searchResults;
			_popUp = popUp;
			_spinner = spinner;
			// Falls back to the view model from the service container when none is passed in.
			_searchViewModel = searchViewModel ?? ServiceContainer.Resolve<SearchViewModel>();
            _isCategory = isCategory;
            if (isCategory)
            {
                _offset = new PointF(0f, 174);
            }
		}

		public virtual void OnSearchStarted()
		{
			var handler = SearchStarted;
			if (handler != null)
				SearchStarted(this, EventArgs.Empty);
		}

        public override void WillBeginSearch(UISearchDisplayController controller)
		{
            // Kept so Search can skip updating the table once the user has left the search.
            this._searchController = controller;
            if (Helpers.IsiOS7)
            {
                UIView.Animate(0.25, delegate
                    {
                        var frame = controller.SearchBar.Frame;
                        // Moves the bar up by 44 points. In category mode the table moves up by
                        // the same amount and grows by 44 points to fill the space the bar gave
                        // up.
                        frame.Y -= 44f;
                        controller.SearchBar.Frame = frame;
                        if (_isCategory)
                        {
                            frame = _searchResults.Frame;
                            frame.Y -= 44f;
                            frame.Height += 44f;
                            _searchResults.Frame = frame;
                        }
                    });
			}
            controller.SearchBar.BackgroundImage = Theme.RedButton;
            _searchResults.ContentOffset = _offset;
		}

        public override void WillEndSearch(UISearchDisplayController controller)
		{
			if (_spinner != null)
				_spinner.Hidden = true;
			if (Helpers.IsiOS7)
			{
                UIView.Animate(0.25, delegate
					{
						var frame = controller.SearchBar.Frame;
						// Reverses the 44-point shifts made in WillBeginSearch.
						frame.Y += 44f;
						controller.SearchBar.Frame = frame;
						if (_isCategory)
						{
					    	frame = _searchResults.Frame;
					    	frame.Y += 44f;
					    	frame.Height -= 44f;
							_searchResults.Frame = frame;
						}
					});

			}
			else
			{
                controller.SearchBar.BackgroundImage = Theme.ClearImage;
			}
			// Cleared so the next search fades the results in again.
			_resultsVisible = false;
			UIView.Animate(0.3, delegate { _searchResults.Alpha = 0f; }, null);
		}

        public override void DidEndSearch(UISearchDisplayController controller)
	    {
	        if (Helpers.IsiOS7)
	        {
	            controller.SearchBar.BackgroundImage = Theme.ClearImage;
	        }
	    }

		private void ShowSearchResults()
		{
			_searchResults.Alpha = 1f;
		}

        public override bool ShouldReloadForSearchString(UISearchDisplayController controller, string forSearchString)
		{
            Console.WriteLine("ShouldReloadForSearchString");
            // The controller's own results table stays hidden; results appear in the custom table
            // instead.
            controller.SearchResultsTableView.Alpha = 0f;
            controller.SearchResultsTableView.Hidden = true;
            _searchViewModel.SearchText = forSearchString;
            Console.WriteLine("forSearchString"+forSearchString);
            Search();
            if (!string.IsNullOrEmpty(forSearchString))
			{
				OnSearchStarted();
			}
            // Returning false stops the display controller from reloading its own table; Search
            // reloads the custom table when results arrive.
            return false;
		}

		public async void Search()
		{
            // Cancelling the earlier token lets an older, slower search stop instead of
            // overwriting newer results.
            if (_cancellationSource != null)
            {
                _cancellationSource.Cancel();
            }
			try
			{
                _cancellationSource = new CancellationTokenSource();
				await _searchViewModel.Search(_cancellationSource.Token);
			    // If the user dismissed the search while this one was running, the results are
			    // left alone.
			    if (_searchController != null && !_searchController.Active)
			    {
			        return;
			    }
				if (Helpers.IsiOS7)
				{
				    _searchResults.Superview.BringSubviewToFront(_searchResults);
				    if (_popUp != null)
				        _popUp.Superview.BringSubviewToFront(_popUp);
				    if (_spinner != null)
				        _spinner.Superview.BringSubviewToFront(_spinner);
				}
                // Resets the offset to zero before reloading, then restores the fixed offset
                // afterwards.
                _searchResults.ContentOffset = PointF.Empty;
				_searchResults.ReloadData();
			    _searchResults.ContentOffset = _offset;
			    if (!_resultsVisible)
				{
                    _resultsVisible = true;
					UIView.Animate(0.1, ShowSearchResults, null);
				}
			}

			catch (OperationCanceledException)
			{
				
			}
			catch (Exception ex)
			{
				// Any other error is only logged; the table keeps its previous contents.
				Logger.Log("Error in Search", ex);
			}
		}
	}
}
