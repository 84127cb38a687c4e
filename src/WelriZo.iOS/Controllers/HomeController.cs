/*
 * Drives the home screen. It lays out product categories as a paged 3x3 grid of image buttons in a
 * scroll view, and wires the filter, quality, sort and availability segmented controls to the
 * shared search view model. The add button is gated behind a subscription alert. ViewDidLoad does
 * all the one-time setup. Each control change writes a value to _searchViewModel and then calls
 * Search on _searchDelegate. Tutorial popups are shown and hidden from persisted flags in
 * _settings, and the search-busy handler is attached in ViewWillAppear and detached in
 * ViewDidDisappear.
 */
using System;
using System.Linq;
using System.Drawing;

using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core.ViewModels;
using WelriZo.Core.Data;
using WelriZo.Core;
using MonoTouch.Dialog;
using MonoTouch;

namespace WelriZo.iOS
{
	/// <summary>
	/// Registered under this name so the storyboard can bind the class and its outlets.
	/// </summary>
	[Register ("HomeController")]
	public class HomeController : BaseController
	{
		/// <summary>
		/// Each service is resolved from ServiceContainer once per controller instance, when field
		/// initializers run before the constructor body.
		/// </summary>
		readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel> ();
		readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel> ();
		readonly SearchViewModel _searchViewModel = ServiceContainer.Resolve<SearchViewModel> ();
		readonly ISettings _settings = ServiceContainer.Resolve<ISettings> ();
		readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache> ();
        readonly iTunesServer _iTunes = ServiceContainer.Resolve<iTunesServer>();

		/// <summary>
		/// Storyboard instantiation comes through this handle constructor, and the title is set
		/// before the view loads.
		/// </summary>
		public HomeController (IntPtr handle) : base (handle, null, true)
		{
			Title = "Browse Products";
		}

        /// <summary>
        /// Used both for the update check and to build the App Store link opened after the update
        /// alert is dismissed.
        /// </summary>
        const string AppId = "YOUR_APP_STORE_ID";

		/// <summary>
		/// These flags are static, so the introduction overview and the update check each happen at
		/// most once per app run, even if a new home controller is created later.
		/// </summary>
		static bool _overviewShown = false;
	    static bool _checkedForUpdate = false;
		// Tutorial popups
	    OverviewScrollview _overview;

		/// <summary>
		/// Assigned near the end of ViewDidLoad. The segment handlers only run on user input after
		/// that, so their Search calls find it set.
		/// </summary>
		SearchDelegate _searchDelegate;
		/// <summary>
		/// A transparent spacer used as the results table footer while the keyboard is up.
		/// </summary>
		UIView _keyboardFooter;

		[Outlet]
		UILabel _availabilityLabel { get; set; }

		[Outlet]
		UISegmentedControl _availabilitySegment1 { get; set; }

		[Outlet]
		UISegmentedControl _availabilitySegment2 { get; set; }

		[Outlet]
		UILabel _filterLabel { get; set; }

		[Outlet]
		UISegmentedControl _filterSegment1 { get; set; }

		[Outlet]
		UISegmentedControl _filterSegment2 { get; set; }

		[Outlet]
		UIPageControl _pageControl { get; set; }

		[Outlet]
		UIView _popUp1 { get; set; }

		[Outlet]
		UILabel _popUp1Label { get; set; }

		[Outlet]
		UIView _popUp2 { get; set; }

		[Outlet]
		UILabel _popUp2Label { get; set; }

		[Outlet]
		UIView _popUp3 { get; set; }

		[Outlet]
		UILabel _popUp3Label { get; set; }

		[Outlet]
		UILabel _qualityLabel { get; set; }

		[Outlet]
		UISegmentedControl _qualitySegment { get; set; }

		[Outlet]
		UIScrollView _scrollView { get; set; }

		[Outlet]
		UISearchBar _searchBar { get; set; }

		[Outlet]
		UIView _searchFilterView { get; set; }

		[Outlet]
		UITableView _searchResults { get; set; }

		[Outlet]
		UILabel _sortLabel { get; set; }

		[Outlet]
		UISegmentedControl _sortSegment { get; set; }

		[Outlet]
		UIActivityIndicatorView _spinner { get; set; }

		[Outlet]
		UILabel _tapToExit2Label { get; set; }

		[Outlet]
		UILabel _tapToExit3Label { get; set; }

		[Outlet]
		UILabel _tapToExitLabel { get; set; }

		/// <summary>
		/// async void so it can await the update check at the end; that await sits inside a try
		/// whose catch logs any exception instead of letting it escape.
		/// </summary>
		public override async void ViewDidLoad ()
		{	
			base.ViewDidLoad ();

			// By default
			_filterSegment1.SelectedSegment = 0;
			// A value of -1 clears a segment's selection, so only the first availability group
			// starts selected. Sort index 1 corresponds to Sort.Quality, and the view model is set
			// to match because no ValueChanged fires for these assignments.
			_qualitySegment.SelectedSegment = 0;
			_availabilitySegment1.SelectedSegment = 0;
			_availabilitySegment2.SelectedSegment = -1;
			_sortSegment.SelectedSegment = 1;
			_searchViewModel.Sort = Sort.Quality;
	        
		    _spinner.Color = Theme.Red;

			_searchBar.Placeholder = "Search Products, Brands, Users";

	        // One alert instance is shared by the add button and the search results source. On
	        // Continue, a logged-in user without a subscription goes to the subscriptions screen.
	        // Anyone else, whether not logged in or already subscribed, takes the login segue.
	        var subscribeAlertView = new UIAlertView()
	        {
	            Title = "Subscription Required",
                Message = "Please login to your account or buy a subscription to view products, brands, ratings, read user reviews, and availability details. Your subscription will support the ongoing product research by the Harvest Table Society!"
	        };

            subscribeAlertView.AddButton("No Thanks");
	        subscribeAlertView.AddButton("Continue");

	        subscribeAlertView.CancelButtonIndex = 0;

	        subscribeAlertView.Clicked += (sender, e) => {
	            if (e.ButtonIndex == 0)
	                subscribeAlertView.DismissWithClickedButtonIndex(1, true);
                else if (_loginViewModel.User != null && !_loginViewModel.User.HasSubscription)
                {
                    // SetViewControllers replaces the whole stack, so the subscriptions screen
                    // becomes the only controller in the main navigation controller.
                    var mainNavController = ServiceContainer.Resolve<MainNavController>();
                    var subscriptionsViewController = Storyboard.InstantiateViewController<SubscriptionsController>();
                    mainNavController.SetViewControllers(new[] { subscriptionsViewController }, true);
                }
                else
	                PerformSegue("LoginScreen", this);
	        };

			// Grabs out the textfield inside the search box
			// This will always get the first TextField found using this search (which is what we want - 
			// others could fail, or accidentally find other controls in the future.
			var textField = _searchBar.FindViewOfType<UITextField> ();
			// On each edit start, the first UIButton found in the search bar is retitled Home.
			// Both null checks skip the work when a lookup finds nothing.
			if (textField != null)
				textField.EditingDidBegin += (sender, e) =>
					{
					// Grab the field editing button
						var button = _searchBar.FindViewOfType<UIButton> ();
						if (button != null)
							button.SetTitle ("Home", UIControlState.Normal);
					};

	        // Configure data filters
			_filterSegment1.ValueChanged += (sender, e) =>
				{
					var segment = (UISegmentedControl)sender;
					var selected = segment.SelectedSegment;
					// The two filter groups behave as one choice: picking in one clears the other.
					// Here index 0 is All, 1 is Product, and any other index is Brand.
					_filterSegment2.SelectedSegment = -1;

					if (selected == 0)
						_searchViewModel.Filter = Filter.All;
					else if (selected == 1)
						_searchViewModel.Filter = Filter.Product;
					else
						_searchViewModel.Filter = Filter.Brand;

					// Every control handler ends this way: the view model is updated first, then
					// the search re-runs so it reads the new value.
					_searchDelegate.Search ();
				};
	        
			_filterSegment2.ValueChanged += (sender, e) =>
				{
					var segment = (UISegmentedControl)sender;
					var selected = segment.SelectedSegment;
					// For the second group, index 0 is Category and any other index is User.
					_filterSegment1.SelectedSegment = -1;

					if (selected == 0)
						_searchViewModel.Filter = Filter.Category;
					else 
						_searchViewModel.Filter = Filter.User;

					_searchDelegate.Search ();
				};
	        
			_qualitySegment.ValueChanged += (sender, e) =>
				{
					var segment = (UISegmentedControl)sender;
					var selected = segment.SelectedSegment;

					if (selected == 0)
						_searchViewModel.Quality = Quality.Both;
					else if (selected == 1)
						_searchViewModel.Quality = Quality.Best;
					else
						_searchViewModel.Quality = Quality.Good;

					_searchDelegate.Search ();
				};
	        
			_sortSegment.ValueChanged += (sender, e) =>
				{
					var segment = (UISegmentedControl)sender;
					var selected = segment.SelectedSegment;

					if (selected == 0)
						_searchViewModel.Sort = Sort.Alphabetical;
					else if (selected == 1)
						_searchViewModel.Sort = Sort.Quality;
					else
						_searchViewModel.Sort = Sort.Rating;

					_searchDelegate.Search ();
				};
	        
			_availabilitySegment1.ValueChanged += (sender, e) =>
				{
					var segment = (UISegmentedControl)sender;
					var selected = segment.SelectedSegment;
					_availabilitySegment2.SelectedSegment = -1;

					if (selected == 0)
						_searchViewModel.Availability = Availability.None;
					else
						_searchViewModel.Availability = Availability.Phone;

					_searchDelegate.Search ();
				};
	        
			_availabilitySegment2.ValueChanged += (sender, e) =>
				{
					var segment = (UISegmentedControl)sender;
					var selected = segment.SelectedSegment;
					// The availability groups are also cleared against each other. Index 1 in this
					// group sets Online and ThirdParty together through a bitwise or.
					_availabilitySegment1.SelectedSegment = -1;

					if (selected == 0)
						_searchViewModel.Availability = Availability.Stores;
					else
						_searchViewModel.Availability = Availability.Online | Availability.ThirdParty;

					_searchDelegate.Search ();
				};

			// Styling
			View.BackgroundColor = Theme.BackgroundGray;
			_searchBar.BackgroundImage = Theme.ClearImage;

			_pageControl.PageIndicatorTintColor = UIColor.White.ColorWithAlpha (0.75f);
			_pageControl.CurrentPageIndicatorTintColor = Theme.DarkGray;

			// Styling
			_filterLabel.Font =
				_sortLabel.Font =
		        _availabilityLabel.Font =
		        _qualityLabel.Font =
                Theme.BoldSmallFont;

			// Generate categories on screen
			int totalPages = (int)Math.Ceiling (_productViewModel.Categories.Length / 9d);
			// Nine categories fit on a page, rounded up. For example, 13 categories give
			// Math.Ceiling(13 / 9d) = 2 pages, so the content is twice the scroll view's width.
			// The 9d forces floating division; integer 13 / 9 would give 1 page and leave the last
			// four off the content area.
			var screenSize = UIScreen.MainScreen.ApplicationFrame.Size;
			var frame = _scrollView.Frame;
			var size = frame.Size;
			size.Width *= totalPages;
			size.Height -= 44; // Weird, since this is in the screen - so, subtract 44

			// Calculate how many pages we'll need
			_pageControl.Pages = totalPages;
			_pageControl.CurrentPage = 0;
			// The content height is reduced by the same 44 points the loop below takes off each
			// page when sizing boxes.
			_scrollView.ContentSize = size;
            
			// Without a logged-in, subscribed user, the shared subscribe alert is shown. Otherwise
			// FromHomeScreen is set on the product view model before the segue.
			NavigationItem.RightBarButtonItem = new UIBarButtonItem (Theme.AddButton, UIBarButtonItemStyle.Plain, (sender, e) => {
				if (_loginViewModel.User == null || !_loginViewModel.User.HasSubscription)
					subscribeAlertView.Show ();
				else {
					_productViewModel.FromHomeScreen = true;
					PerformSegue("ProductGuideScreen", this);
				}
			});
			NavigationItem.RightBarButtonItem.SetBackgroundImage (Theme.ClearImage, UIControlState.Normal, UIBarMetrics.Default);
			NavigationItem.RightBarButtonItem.TintColor = UIColor.White;
			
			// Background for filter element
			_searchFilterView.BackgroundColor = Theme.DarkGray;
			
			for (int ndx = 0; ndx < _productViewModel.Categories.Length; ++ndx) 
			{
				// Each category becomes one custom button added directly to the scroll view. The
				// box is a third of the screen width and a third of the height minus 44.
				var category = _productViewModel.Categories [ ndx ];
				
				Console.WriteLine ("category >>>>>>>>>>>>>>>>>>>>>>>>>>>>>" + category.Name);
				
				// Generate a position
				var rect = new RectangleF (0, 0, screenSize.Width, screenSize.Height - 44);
				
				// We have nine boxes on each page, so we want to make each box a third of that size
				rect.Width /= 3;
				rect.Height /= 3;
				
				// Now lets figure out where each item will be on each page. Depending on the "page" info (from ndx/9) and 
				// the layout we've chosen (3x3) we figure out the width of each box, and the position on screen based on that
				rect.X = (ndx % 3) * rect.Width + ((ndx / 9) * screenSize.Width);
				// Example on a 320-point-wide screen: index 13 is on page 13 / 9 = 1, column 13 %
				// 3 = 1 and row (13 % 9) / 3 = 1. That gives X = 1 × 106.67 + 320 = 426.67 and Y =
				// one box height. Integer division on ndx makes pages and rows advance in whole
				// steps.
				rect.Y = ((ndx % 9) / 3) * rect.Height;
				
				// By default, this is good
				var button = UIButton.FromType (UIButtonType.Custom);
				// The button image comes from the shared image cache for this category. Aspect
				// fill plus ClipsToBounds crops it to the box.
				button.SetImage (_cache.LoadImage (category), UIControlState.Normal);
				button.ImageView.ContentMode = UIViewContentMode.ScaleAspectFill;
				button.Frame = rect;
				button.ClipsToBounds = true;
				
				// category is declared inside the loop, so each closure captures its own category
				// and sets it on the search view model before the segue.
				button.TouchUpInside += (sender, e) => {
					_searchViewModel.Category = category;
					PerformSegue ("CategoryScreen", this);
				};
				
				// The shadow strip is pinned to the bottom of the box at full width and its own
				// image height. It is added before the label so the text draws on top of it.
				var image = Theme.CategoryShadow;
				var categoryImageView = new UIImageView (
					new RectangleF(0, rect.Height - image.Size.Height, rect.Width, image.Size.Height)
					);
				
				categoryImageView.Image = image;
				button.AddSubview (categoryImageView);
				
				// The name is measured with word wrap inside the box less 10 points. The label is
				// then placed 5 points from the left and bottom edges at exactly that size.
				var labelSize = button.StringSize (category.Name, Theme.BoldSmallFont, new SizeF (rect.Width - 10, rect.Height - 10), UILineBreakMode.WordWrap);
				
				var catLabel = new UILabel (new RectangleF (5, rect.Height - labelSize.Height - 5, labelSize.Width, labelSize.Height));
				catLabel.Text = category.Name;
				catLabel.TextAlignment = UITextAlignment.Left;
				catLabel.BackgroundColor = UIColor.Clear;
				catLabel.TextColor = UIColor.White;
				catLabel.Font = Theme.BoldSmallFont;
				
				catLabel.Lines = 0;
				catLabel.LineBreakMode = UILineBreakMode.WordWrap;
				catLabel.ShadowColor = UIColor.FromRGBA (0, 0, 0, 16);
				catLabel.ShadowOffset = new SizeF(1, 1);

				button.AddSubview (catLabel);
				
				// Two 2-point strips along the right and bottom edges of each box draw the grid
				// lines between neighbouring boxes.
				var edge1 = new UIView (new RectangleF (button.Frame.Width - 2, 0, 2, button.Frame.Height));
				edge1.BackgroundColor = UIColor.FromRGBA (255, 255, 255, 16);

				button.AddSubview (edge1);
				
				var edge2 = new UIView (new RectangleF (0, button.Frame.Height - 2, button.Frame.Width, 2));
				edge2.BackgroundColor = UIColor.FromRGBA (255, 255, 255, 16);

				button.AddSubview (edge2);
				
				_scrollView.AddSubview (button);
			}
			
			// Now respond to change, and scroll the other way
			_pageControl.ValueChanged += (sender, e) => {
				// Choosing a page scrolls horizontally by whole screen widths, matching the
				// per-page X offset used in the layout.
				_scrollView.SetContentOffset (new PointF (_pageControl.CurrentPage * screenSize.Width, 0), true);
			};
			
			// Scrolling updates the page control's current page
			_scrollView.Scrolled += (sender, e) => {
				// The cast truncates. An offset of 400 on a 320-wide screen gives page 1 until
				// scrolling passes 640.
				_pageControl.CurrentPage = (int)(_scrollView.ContentOffset.X / screenSize.Width);
			};

			_searchResults.Alpha = 0;
            // The results source and the search delegate both receive this table. The source also
            // gets the shared subscribe alert, and the delegate gets the third popup and the
            // spinner.
            _searchResults.Source = new SearchTableSource(this, false, subscribeAlertView, null);
			SearchDisplayController.Delegate = _searchDelegate = new SearchDelegate (_searchResults, false, null, _popUp3, _spinner);
            
			_searchDelegate.SearchStarted += OnSearchStarted;

            _keyboardFooter = new UIView
            {
                BackgroundColor = UIColor.Clear
            };

			// This will highlight tutorials for both iOS 7 and iOS 6
			var mainController = NavigationController as MainNavController;
			// The first two tutorial popups are passed to the navigation controller.
			mainController.AddTutorial(_popUp1, _popUp2);

			if (Helpers.IsiOS7)
			{
				// iOS 6 - Place the search box below our tutorial popups
				// It had to be made in StoryBard as the same type of searcher
				// but we needed a separate space for the popup items. Once
				// we move along to iOS 7, we punch down below the popups
				// so we can get to the Search
                var searchFrame = _searchBar.Frame;
                searchFrame.Y += 44;
                _searchBar.Frame = searchFrame;
			}

			// How come this won't set in StoryBoard?
			_popUp1Label.Font = _popUp2Label.Font = _popUp3Label.Font = 
				_tapToExitLabel.Font = _tapToExit2Label.Font = _tapToExit3Label.Font = 
				Theme.BoldLargeFont;

			// Is this the default? Getting double popup problems w iOS7 again
			if(_settings.Tutorial1 && !_settings.Tutorial2)
			{
				// Visibility follows the persisted flags. If only Tutorial1 is done, the second
				// popup shows. If both are done, both are hidden. Otherwise the first keeps its
				// storyboard visibility and the second is hidden.
				_popUp1.Hidden = true;
				_popUp2.Hidden = false;
			}
			else if(_settings.Tutorial1 && _settings.Tutorial2)
			{
				_popUp2.Hidden = _popUp1.Hidden = true;
			}
			else
			{
				_popUp2.Hidden = true;
			}

			if (_loginViewModel.StartupBehavior == StartupBehavior.Introduction && !_overviewShown) {                
				// The flag is set before showing the overview, so a later home controller skips
				// it. When the introduction is not due, the update check runs once instead.
				_overviewShown = true;
				ShowOverview();
			} else if (!_checkedForUpdate) {
				_checkedForUpdate = true;

				try 
				{
                    // CFBundleVersion from the main bundle is compared against the App Store entry
                    // for AppId.
                    var version = NSBundle.MainBundle.InfoDictionary["CFBundleVersion"].ToString();

					if (await _iTunes.IsUpdateAvailable(version, AppId))
					{
						var alert = new UIAlertView("Please Update", "We've improved the App! Please download the update to continue using Find WelriZo.", null, "Ok");
						// Dismissing the alert opens the App Store page for AppId through the
						// itms-apps scheme.
						alert.Dismissed += (sender, e) => UIApplication.SharedApplication.OpenUrl(NSUrl.FromString ("itms-apps://itunes.apple.com/app/id" + AppId));
						alert.Show ();
					}
				}
				catch (Exception ex) 
				{
					Logger.Log ("Error in IsUpdateAvailable", ex);
				}
			}
		}

		void OnSearchBusyChanged (object sender, EventArgs e)
		{
            // Spinner visibility follows IsBusy each time the view model raises IsBusyChanged
            // while this screen is visible.
            _spinner.Hidden = !_searchViewModel.IsBusy;
		}
        
        public override async void ViewWillAppear (bool animated)
        {
            base.ViewWillAppear (animated);

            var productVM = ServiceContainer.Resolve<ProductViewModel> ();

			// Setup the closure  which will keep us notified on current IsBusy status
			_searchViewModel.IsBusyChanged += OnSearchBusyChanged;
            
			// The handler is added on every appearance and removed on every disappearance, so it
			// stays attached once while visible. Categories are loaded on each appearance; the
			// grid itself was built earlier in ViewDidLoad from the array as it was then.
			await productVM.LoadCategories ();
		}

		public override void ViewDidDisappear (bool animated)
		{
			base.ViewDidDisappear (animated);

			// Remove for the remainder of the life of this controller
			_searchViewModel.IsBusyChanged -= OnSearchBusyChanged;
		}

        public void ShowOverview()
        {
            // The overview is created on first use and reused afterwards, shown over the
            // navigation controller's view.
            if (_overview == null)
            {
				// Tutorial moment
				_overview = new OverviewScrollview();
            }

            _overview.Show(NavigationController.View);
        }

        protected override void OnKeyboardChanged(bool visible, float height)
        {
            Console.WriteLine("OnKeyboardChanged");

            // A footer as tall as the keyboard lets the last result rows scroll above the
            // keyboard. Clearing it when the keyboard hides restores the table's normal length.
            if (visible)
            {
                _keyboardFooter.Frame = new RectangleF(0, 0, View.Frame.Width, height);
                _searchResults.TableFooterView = _keyboardFooter;
            }
            else
            {
                _searchResults.TableFooterView = null;
            }
        }

	    void OnSearchStarted (object sender, EventArgs e)
	    {
            Console.WriteLine("OnSearchStarted");

	        // The third popup appears only if Tutorial3 is unset and the popup is not already
	        // visible. It fades in from alpha 0 over 0.3 seconds.
	        if (!_settings.Tutorial3 && _popUp3.Hidden)
	        {
	            _popUp3.Alpha = 0;
	            _popUp3.Hidden = false;

	            UIView.Animate (0.3f, () => {
	                _popUp3.Alpha = 1;
	            });
	        }
		}

		public override void TouchesEnded(NSSet touches, UIEvent evt)
		{
            Console.WriteLine("TouchesEnded");

	        base.TouchesEnded(touches, evt);

			// Hide the last tutorial if visible
			if (!_popUp3.Hidden)
			{
                // Any touch ending on this view fades the third popup out and hides it once the
                // animation completes. Tutorial3 is then saved, so OnSearchStarted will not show
                // the popup again.
                UIView.Animate(0.3f, () => {
                    _popUp3.Alpha = 0;
                }, () => {
                    _popUp3.Hidden = true;
                });

                _settings.Tutorial3 = true;
                _settings.Save();
			}
	    }

		/// <summary>
		/// Each outlet that is set is disposed and its property nulled, so a second call finds
		/// nothing left to dispose.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (_availabilityLabel != null) {
				_availabilityLabel.Dispose ();
				_availabilityLabel = null;
			}

			if (_availabilitySegment1 != null) {
				_availabilitySegment1.Dispose ();
				_availabilitySegment1 = null;
			}

			if (_availabilitySegment2 != null) {
				_availabilitySegment2.Dispose ();
				_availabilitySegment2 = null;
			}

			if (_filterLabel != null) {
				_filterLabel.Dispose ();
				_filterLabel = null;
			}

			if (_filterSegment1 != null) {
				_filterSegment1.Dispose ();
				_filterSegment1 = null;
			}

			if (_filterSegment2 != null) {
				_filterSegment2.Dispose ();
				_filterSegment2 = null;
			}

			if (_pageControl != null) {
				_pageControl.Dispose ();
				_pageControl = null;
			}

			if (_popUp1 != null) {
				_popUp1.Dispose ();
				_popUp1 = null;
			}

			if (_popUp1Label != null) {
				_popUp1Label.Dispose ();
				_popUp1Label = null;
			}

			if (_popUp2 != null) {
				_popUp2.Dispose ();
				_popUp2 = null;
			}

			if (_popUp2Label != null) {
				_popUp2Label.Dispose ();
				_popUp2Label = null;
			}

			if (_popUp3 != null) {
				_popUp3.Dispose ();
				_popUp3 = null;
			}

			if (_popUp3Label != null) {
				_popUp3Label.Dispose ();
				_popUp3Label = null;
			}

			if (_qualityLabel != null) {
				_qualityLabel.Dispose ();
				_qualityLabel = null;
			}

			if (_qualitySegment != null) {
				_qualitySegment.Dispose ();
				_qualitySegment = null;
			}

			if (_scrollView != null) {
				_scrollView.Dispose ();
				_scrollView = null;
			}

			if (_searchBar != null) {
				_searchBar.Dispose ();
				_searchBar = null;
			}

			if (_searchFilterView != null) {
				_searchFilterView.Dispose ();
				_searchFilterView = null;
			}

			if (_searchResults != null) {
				_searchResults.Dispose ();
				_searchResults = null;
			}

			if (_sortLabel != null) {
				_sortLabel.Dispose ();
				_sortLabel = null;
			}

			if (_sortSegment != null) {
				_sortSegment.Dispose ();
				_sortSegment = null;
			}

			if (_tapToExit2Label != null) {
				_tapToExit2Label.Dispose ();
				_tapToExit2Label = null;
			}

			if (_tapToExit3Label != null) {
				_tapToExit3Label.Dispose ();
				_tapToExit3Label = null;
			}

			if (_tapToExitLabel != null) {
				_tapToExitLabel.Dispose ();
				_tapToExitLabel = null;
			}

			if (_spinner != null) {
				_spinner.Dispose ();
				_spinner = null;
			}
		}
	}
}
