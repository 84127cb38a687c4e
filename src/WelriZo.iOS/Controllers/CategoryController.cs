/*
 * Shows the products of one category and lets the user re-sort them and filter them by
 * availability. On load it copies the category and sort order from the shared search view model
 * into a private instance. It then wires the segment controls and search bar so that each change
 * updates that instance and reruns the search through the search delegate. The spinner follows the
 * view model's busy flag only while the screen is visible. Leaving the navigation stack clears the
 * category on both view models.
 */
using System;
using System.Drawing;
using System.Linq;

using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
	[Register ("CategoryController")]
	public class CategoryController : BaseController
	{
		readonly ProductViewModel _productViewModel = ServiceContainer.Resolve<ProductViewModel> ();
		readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel> ();
		/// <summary>
		/// A private instance, so sort and availability changes made on this screen do not alter
		/// the shared search view model.
		/// </summary>
		readonly SearchViewModel _searchViewModel = new SearchViewModel ();

		SearchDelegate _searchDelegate;
		/// <summary>
		/// A clear view used as the results table footer, sized to the keyboard height so the last
		/// rows can scroll above the keyboard.
		/// </summary>
		UIView _keyboardFooter;

		public CategoryController (IntPtr handle) : base (handle, null, true) {}

		#region Outlets

		[Outlet]
		UILabel _availabilityLabel { get; set; }

		[Outlet]
		UISegmentedControl _availabilitySegment1 { get; set; }

		[Outlet]
		UISegmentedControl _availabilitySegment2 { get; set; }

		[Outlet]
		UISegmentedControl _categorySegmentControl { get; set; }

		[Outlet]
		UIBarButtonItem _quality { get; set; }

		[Outlet]
		UISearchBar _searchBar { get; set; }

		[Outlet]
		UITableView _searchResults { get; set; }

		[Outlet]
		UIView _segmentControlView { get; set; }

		[Outlet]
		UIActivityIndicatorView _spinner { get; set; }

		[Outlet]
		UITableView _tableView { get; set; }

		#endregion

		#region UIViewController overrides

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			View.BackgroundColor = Theme.BackgroundGray;

			var subscribeAlertView = new UIAlertView {
				Title = "Subscription Required",
				Message = "Please login to your account or buy a subscription to view products, brands, ratings, read user reviews, and availability details. Your subscription will support the ongoing product research by the Greenfield Nutrition Trust!"
			};
			subscribeAlertView.AddButton ("No Thanks");
			subscribeAlertView.AddButton ("Continue");
			subscribeAlertView.CancelButtonIndex = 0;
			// Index 0 is "No Thanks" (the cancel button). The other button opens the subscriptions
			// screen for a logged-in user without a subscription, and the login segue for everyone
			// else, including when User is null.
			subscribeAlertView.Clicked += (sender, e) => {
				if (e.ButtonIndex == 0) {
					subscribeAlertView.DismissWithClickedButtonIndex (1, true);
				} else {
					if (_loginViewModel.User != null && !_loginViewModel.User.HasSubscription) {
						var mainNavController = ServiceContainer.Resolve<MainNavController> ();
						var subscriptionsController = Storyboard.InstantiateViewController<SubscriptionsController> ();
						// Replaces the whole navigation stack rather than pushing, so back
						// navigation does not return here.
						mainNavController.SetViewControllers (new UIViewController [] {
							subscriptionsController
						}, true);
					} else {
						PerformSegue ("LoginScreen", this);
					}
				}
			};

			_spinner.Color = Theme.Red;

			_searchResults.Alpha = 0;
			_searchResults.Source = new SearchTableSource (this, true, subscribeAlertView, _searchViewModel);
			// Sets the search display delegate and keeps it in the field in one assignment, so the
			// segment handlers below can call Search on it.
			SearchDisplayController.Delegate = _searchDelegate = new SearchDelegate (_searchResults, true, _searchViewModel, null, _spinner);

			_segmentControlView.BackgroundColor = Theme.DarkGray;

			_keyboardFooter = new UIView { BackgroundColor = UIColor.Clear };

			// remove shadows/borders
			SearchDisplayController.SearchBar.BackgroundImage = Theme.BackgroundColorImage;

			// default
			_availabilitySegment1.SelectedSegment = 0;
			// -1 means no segment is selected. The two availability controls act as one
			// four-choice group, and each handler clears the other control so that only one shows
			// a selection.
			_availabilitySegment2.SelectedSegment = -1;

			_availabilityLabel.Font = Theme.BoldSmallFont;

			// FindViewOfType may find nothing, hence the null checks. Once editing begins, the
			// cancel button is relabelled "Home" because the cancel handler below navigates to the
			// home screen.
			var textField = _searchBar.FindViewOfType<UITextField> ();
			if (textField != null) {
				textField.EditingDidBegin += (sender, e) => {
					var button = _searchBar.FindViewOfType<UIButton>();
					if (button != null) {
						button.SetTitle("Home", UIControlState.Normal);
					}
				};
			}
			_searchBar.CancelButtonClicked += (sender, e) => {
				SearchDisplayController.Active = false;
				var mainNavController = ServiceContainer.Resolve<MainNavController> ();
				var homeViewController = Storyboard.InstantiateViewController<HomeController> ();
				mainNavController.SetViewControllers (new UIViewController [] {
					homeViewController
				}, true);
			};

			// Moves the search bar and results table down 44 points on iOS 7. The table is
			// shortened by the same 44 points, so its bottom edge stays put.
			if (Helpers.IsiOS7) {
				var frame = _searchBar.Frame;
				frame.Y += 44;
				_searchBar.Frame = frame;  

				frame = _searchResults.Frame;
				frame.Y += 44;
				frame.Height -=  44;
				_searchResults.Frame = frame;  
			}

			// Segment 0 maps to Alphabetical, 1 to Quality, and any other index to Rating. The
			// search then reruns with the new order.
			_categorySegmentControl.ValueChanged += (sender, e) => {
				var selectedSegment = _categorySegmentControl.SelectedSegment;
				if (selectedSegment == 0) {
					_searchViewModel.Sort = Sort.Alphabetical;
				} else if (selectedSegment == 1) {
					_searchViewModel.Sort = Sort.Quality;
				} else {
					_searchViewModel.Sort = Sort.Rating;
				}
				_searchDelegate.Search ();
			};

			// Segment 0 removes the availability filter (None), and segment 1 filters to Phone.
			_availabilitySegment1.ValueChanged += (sender, e) => {
				var selectedSegment = _availabilitySegment1.SelectedSegment;
				_availabilitySegment2.SelectedSegment = -1;
				if (selectedSegment == 0)
					_searchViewModel.Availability = Availability.None;
				else
					_searchViewModel.Availability = Availability.Phone;
				_searchDelegate.Search ();
			};

			_availabilitySegment2.ValueChanged += (sender, e) => {
				var selectedSegment = _availabilitySegment2.SelectedSegment;
				_availabilitySegment1.SelectedSegment = -1;
				// Segment 0 selects Stores. Segment 1 combines the Online and ThirdParty flags
				// into one filter value.
				if (selectedSegment == 0)
					_searchViewModel.Availability = Availability.Stores;
				else
					_searchViewModel.Availability = Availability.Online | Availability.ThirdParty;
				_searchDelegate.Search ();
			};


			// The category must already be set on the shared view model, or reading Category.Name
			// below throws. A sort outside the three known values leaves the segment control as it
			// is.
			var searchViewModel = ServiceContainer.Resolve<SearchViewModel> ();
			_searchViewModel.Category = searchViewModel.Category;
			_searchViewModel.Sort = searchViewModel.Sort;

			Title = _searchViewModel.Category.Name;
			switch (searchViewModel.Sort) {
			case Sort.Alphabetical:
				_categorySegmentControl.SelectedSegment = 0;
				break;
			case Sort.Quality:
				_categorySegmentControl.SelectedSegment = 1;
				break;
			case Sort.Rating:
				_categorySegmentControl.SelectedSegment = 2;
				break;
			default:
				break;
			}
			// Runs the initial search once the category, sort and controls are in place.
			_searchDelegate.Search ();
		}



		protected override void OnKeyboardChanged (bool visible, float height)
		{
			if (visible) {
				_keyboardFooter.Frame = new RectangleF (0, 0, View.Frame.Width, height);
				_searchResults.TableFooterView = _keyboardFooter;
			} else {
				_searchResults.TableFooterView = null;
			}
		}


		public override void ViewWillAppear (bool animated)
		{
			base.ViewWillAppear (animated);

			// Reassigned on every appearance so the product view model always refers to the
			// category shown here.
			_productViewModel.QualityCategoryId = _searchViewModel.Category.Id;
			// Subscribed here and removed in ViewWillDisappear, so the handler is not added twice
			// when the view reappears.
			_searchViewModel.IsBusyChanged += OnSearchBusyChanged;
		}

		void OnSearchBusyChanged (object sender, EventArgs e)
		{
			_spinner.Hidden = !_searchViewModel.IsBusy;
		}

		public override void ViewWillDisappear (bool animated)
		{
			base.ViewWillDisappear (animated);

			_searchViewModel.IsBusyChanged -= OnSearchBusyChanged;

			// Clears the category only when this controller is leaving the navigation stack
			// (popped or replaced), not when another controller is pushed on top. The chained
			// assignment nulls the private instance first, then the shared one.
			if (NavigationController == null || !NavigationController.ViewControllers.Contains(this)) {
				var searchViewModel = ServiceContainer.Resolve<SearchViewModel> ();
				searchViewModel.Category = _searchViewModel.Category = null;
			}
		}

		#endregion

		/// <summary>
		/// Disposes each outlet and sets it to null. The null checks make a second call a no-op.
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

			if (_categorySegmentControl != null) {
				_categorySegmentControl.Dispose ();
				_categorySegmentControl = null;
			}

			if (_quality != null) {
				_quality.Dispose ();
				_quality = null;
			}

			if (_searchBar != null) {
				_searchBar.Dispose ();
				_searchBar = null;
			}

			if (_searchResults != null) {
				_searchResults.Dispose ();
				_searchResults = null;
			}

			if (_segmentControlView != null) {
				_segmentControlView.Dispose ();
				_segmentControlView = null;
			}

			if (_tableView != null) {
				_tableView.Dispose ();
				_tableView = null;
			}

			if (_spinner != null) {
				_spinner.Dispose ();
				_spinner = null;
			}
		}
	}
}
