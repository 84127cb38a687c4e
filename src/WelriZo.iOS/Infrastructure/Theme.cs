/*
 * Gives the iOS app one shared palette of colors, fonts and images, and sets the app-wide look of
 * system controls. Each asset sits behind a static Lazy field and a read-only property, so nothing
 * is built or loaded until the first read, and every later read returns that same cached instance.
 * Apply pushes several of these assets into UIKit appearance proxies, so it has to run before the
 * themed views are shown. CreateSubscribePopup builds an alert but leaves showing it and handling
 * its buttons to the caller.
 */
using System;
using MonoTouch.UIKit;
using System.Drawing;
using WelriZo;

namespace WelriZo.iOS
{
	/// <summary>
	/// Static holder of cached UI assets; it has no instance state, and each Lazy&lt;T&gt; field
	/// here uses the default thread-safe mode, so a first read from two threads still runs the
	/// factory only once.
	/// </summary>
	public static class Theme
	{
		/// <summary>
		/// Every color comes from UIColor.FromRGB with 0–255 channel values; the gray shades use
		/// equal red, green and blue, getting lighter from DarkGray (52) to BackgroundGray (232).
		/// </summary>
		static Lazy<UIColor> _darkGray = new Lazy<UIColor>(() => UIColor.FromRGB(52, 52, 52));
		public static UIColor DarkGray { get { return _darkGray.Value; } }

		static Lazy<UIColor> _mediumGray = new Lazy<UIColor>(() => UIColor.FromRGB(87, 87, 87));
		public static UIColor MediumGray { get { return _mediumGray.Value; } }

		static Lazy<UIColor> _lightGray = new Lazy<UIColor>(() => UIColor.FromRGB(131, 131, 131));
		public static UIColor LightGray { get { return _lightGray.Value; } }

		static Lazy<UIColor> _backgroundGray = new Lazy<UIColor>(() => UIColor.FromRGB(232, 232, 232));
		public static UIColor BackgroundGray { get { return _backgroundGray.Value; } }

		static Lazy<UIColor> _headerColor = new Lazy<UIColor>(() => UIColor.FromRGB(225, 225, 225));
		public static UIColor HeaderColor { get { return _headerColor.Value; } }

		static Lazy<UIColor> _blue = new Lazy<UIColor>(() => UIColor.FromRGB(65, 158, 230));
		public static UIColor Blue { get { return _blue.Value; } }

		static Lazy<UIColor> _red = new Lazy<UIColor>(() => UIColor.FromRGB(230, 65, 65));
		public static UIColor Red { get { return _red.Value; } }

		/// <summary>
		/// Fonts are looked up by name and point size; the regular and bold families share the
		/// sizes 12, 14, 16 and 20, and the regular family also has a 10-point size that Apply uses
		/// for segmented-control titles.
		/// </summary>
		static Lazy<UIFont> _regularSmallFont = new Lazy<UIFont>(() => UIFont.FromName("Helvetica", 10f));
		public static UIFont RegularSmallFont { get { return _regularSmallFont.Value; } }

		static Lazy<UIFont> _newsSmallFont = new Lazy<UIFont>(() => UIFont.FromName("Helvetica", 12f));
		public static UIFont NewsSmallFont { get { return _newsSmallFont.Value; } }

		static Lazy<UIFont> _regularMediumFont = new Lazy<UIFont>(() => UIFont.FromName("Helvetica", 16f));
		public static UIFont RegularMediumFont { get { return _regularMediumFont.Value; } }

		static Lazy<UIFont> _regularLargeFont = new Lazy<UIFont>(() => UIFont.FromName("Helvetica", 20f));
		public static UIFont RegularLargeFont { get { return _regularLargeFont.Value; } }

		static Lazy<UIFont> _boldSmallFont = new Lazy<UIFont>(() => UIFont.FromName("Helvetica-Bold", 12f));
		public static UIFont BoldSmallFont { get { return _boldSmallFont.Value; } }

		static Lazy<UIFont> _searchFont = new Lazy<UIFont>(() => UIFont.FromName("Helvetica", 14f));
		public static UIFont SearchFont { get { return _searchFont.Value; } }

		static Lazy<UIFont> _boldSearchFont = new Lazy<UIFont>(() => UIFont.FromName("Helvetica-Bold", 14f));
		public static UIFont BoldSearchFont { get { return _boldSearchFont.Value; } }

		static Lazy<UIFont> _boldMediumFont = new Lazy<UIFont>(() => UIFont.FromName("Helvetica-Bold", 16f));
		public static UIFont BoldMediumFont { get { return _boldMediumFont.Value; } }

		static Lazy<UIFont> _boldLargeFont = new Lazy<UIFont>(() => UIFont.FromName("Helvetica-Bold", 20f));
		public static UIFont BoldLargeFont { get { return _boldLargeFont.Value; } }

		/// <summary>
		/// The badge, ribbon and quality images are loaded once from the named bundle files and
		/// used at their natural size, without stretch insets.
		/// </summary>
		static Lazy<UIImage> _bottleBadge = new Lazy<UIImage>(() => UIImage.FromFile("badge_bottle_plus.png"));
		public static UIImage BottleBadge { get { return _bottleBadge.Value; } }

		static Lazy<UIImage> _bottleFiveBadge = new Lazy<UIImage>(() => UIImage.FromFile("badge_bottle_5.png"));
		public static UIImage BottleFiveBadge { get { return _bottleFiveBadge.Value; } }

		static Lazy<UIImage> _locationBadge = new Lazy<UIImage>(() => UIImage.FromFile("badge_location_plus.png"));
		public static UIImage LocationBadge { get { return _locationBadge.Value; } }

		static Lazy<UIImage> _locationTenBadge = new Lazy<UIImage>(() => UIImage.FromFile("badge_location_10.png"));
		public static UIImage LocationTenBadge { get { return _locationTenBadge.Value; } }

		static Lazy<UIImage> _starBadge = new Lazy<UIImage>(() => UIImage.FromFile("badge_star_plus.png"));
		public static UIImage StarBadge { get { return _starBadge.Value; } }

		static Lazy<UIImage> _starTenBadge = new Lazy<UIImage>(() => UIImage.FromFile("badge_star_10.png"));
		public static UIImage StarTenBadge { get { return _starTenBadge.Value; } }

		static Lazy<UIImage> _proBadge = new Lazy<UIImage>(() => UIImage.FromFile("badge_pro.png"));
		public static UIImage ProBadge { get { return _proBadge.Value; } }

		static Lazy<UIImage> _bestRibbon = new Lazy<UIImage>(() => UIImage.FromFile("ribbon_best.png"));
		public static UIImage BestRibbon { get { return _bestRibbon.Value; } }

		static Lazy<UIImage> _goodRibbon = new Lazy<UIImage>(() => UIImage.FromFile("ribbon_good.png"));
		public static UIImage GoodRibbon { get { return _goodRibbon.Value; } }

		static Lazy<UIImage> _qualityBest = new Lazy<UIImage>(() => UIImage.FromFile("quality_best.png"));
		public static UIImage QualityBest { get { return _qualityBest.Value; } }

		static Lazy<UIImage> _qualityGood = new Lazy<UIImage>(() => UIImage.FromFile("quality_good.png"));
		public static UIImage QualityGood { get { return _qualityGood.Value; } }

		static Lazy<UIImage> _qualityAvoid = new Lazy<UIImage>(() => UIImage.FromFile("quality_avoid.png"));
		public static UIImage QualityAvoid { get { return _qualityAvoid.Value;} }

		/// <summary>
		/// UIEdgeInsets takes top, left, bottom, right, so the left 45 points of this image keep
		/// their shape while the middle stretches; a button 200 points wide keeps that 45-point
		/// left part and stretches only the span between it and the 8-point right edge.
		/// </summary>
		static Lazy<UIImage> _facebookButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("button_facebook.png")
			.CreateResizableImage(new UIEdgeInsets(8,45,8,8)));
		public static UIImage FacebookButton { get { return _facebookButton.Value; } }

		static Lazy<UIImage> _emailButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("button_email.png")
			.CreateResizableImage(new UIEdgeInsets(8,45,8,8)));
		public static UIImage EmailButton { get { return _emailButton.Value; } }

		/// <summary>
		/// An 8-point inset on every side keeps the rounded corners intact when the button is
		/// stretched to any size of at least 16 by 16 points.
		/// </summary>
		static Lazy<UIImage> _redButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("button_red.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage RedButton { get { return _redButton.Value; } }

		static Lazy<UIImage> _blueButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("button_blue.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage BlueButton { get { return _blueButton.Value; } }

		static Lazy<UIImage> _grayButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("button_grey.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage GrayButton { get { return _grayButton.Value; } }

		static Lazy<UIImage> _whiteButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("button_white.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage WhiteButton { get { return _whiteButton.Value; } }

		static Lazy<UIImage> _navbarButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("navbar_button.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage NavbarButton { get { return _navbarButton.Value; } }

		/// <summary>
		/// The top, middle, bottom and text-input row images each have a separate _press twin
		/// loaded from its own file, so a cell can switch to the pressed image without changing its
		/// stretch behavior.
		/// </summary>
		static Lazy<UIImage> _rowTop = new Lazy<UIImage>(() => 
			UIImage.FromFile("row_top.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage RowTop { get { return _rowTop.Value; } }

		static Lazy<UIImage> _rowMiddle = new Lazy<UIImage>(() => 
			UIImage.FromFile("row_middle.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage RowMiddle { get { return _rowMiddle.Value; } }

		static Lazy<UIImage> _rowBottom = new Lazy<UIImage>(() => 
			UIImage.FromFile("row_bottom.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage RowBottom { get { return _rowBottom.Value; } }

		static Lazy<UIImage> _rowTextInput = new Lazy<UIImage>(() => 
			UIImage.FromFile("row_textinput.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage RowTextInput { get { return _rowTextInput.Value; } }

		static Lazy<UIImage> _rowTopPress = new Lazy<UIImage>(() => 
			UIImage.FromFile("row_top_press.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage RowTopPress { get { return _rowTopPress.Value; } }

		static Lazy<UIImage> _rowMiddlePress = new Lazy<UIImage>(() => 
			UIImage.FromFile("row_middle_press.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage RowMiddlePress { get { return _rowMiddlePress.Value; } }

		static Lazy<UIImage> _rowBottomPress = new Lazy<UIImage>(() => 
			UIImage.FromFile("row_bottom_press.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage RowBottomPress { get { return _rowBottomPress.Value; } }

		static Lazy<UIImage> _rowTextInputPress = new Lazy<UIImage>(() => 
			UIImage.FromFile("row_textinput_press.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage RowTextInputPress { get { return _rowTextInputPress.Value; } }

		static Lazy<UIImage> _segmentedBlueButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("segmented_blue_on.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage SegmentedBlueButton { get { return _segmentedBlueButton.Value; } }

		/// <summary>
		/// The unselected segment background loads segmented_blue_off.png; Apply uses it for the
		/// Normal state and SegmentedBlueButton for the Selected state.
		/// </summary>
		static Lazy<UIImage> _segmentedGrayButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("segmented_blue_off.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage SegmentedGrayButton { get { return _segmentedGrayButton.Value; } }

		static Lazy<UIImage> _newsButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("news_buttons.png")
			.CreateResizableImage(new UIEdgeInsets(8,8,8,8)));
		public static UIImage NewsButton { get { return _newsButton.Value; } }
		
		/// <summary>
		/// From here on the images are not made resizable, so they are drawn at their own size.
		/// </summary>
		static Lazy<UIImage> _segmentedDivider = new Lazy<UIImage>(() => 
			UIImage.FromFile("segmented_divider_blue.png"));
		public static UIImage SegmentedDivider { get { return _segmentedDivider.Value; } }

		static Lazy<UIImage> _navBar = new Lazy<UIImage>(() => 
			UIImage.FromFile("nav_bar.png"));
		public static UIImage NavigationBar { get { return _navBar.Value; } }

		static Lazy<UIImage> _menuButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("button_menu.png"));
		public static UIImage MenuButton { get { return _menuButton.Value; } }

		static Lazy<UIImage> _shareButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("action_share.png"));
		public static UIImage ShareButton { get { return _shareButton.Value; } }

		static Lazy<UIImage> _addButton = new Lazy<UIImage>(() => 
			UIImage.FromFile("action_add.png"));
		public static UIImage AddButton { get { return _addButton.Value; } }

		static Lazy<UIImage> _category = new Lazy<UIImage>(() => 
			UIImage.FromFile("category_sample.png"));
		public static UIImage Category { get { return _category.Value; } }

		static Lazy<UIImage> _categoryShadow = new Lazy<UIImage>(() => 
			UIImage.FromFile("coverphoto_overlay.png"));
		public static UIImage CategoryShadow { get { return _categoryShadow.Value; } }

		static Lazy<UIImage> _redStar = new Lazy<UIImage>(() => 
			UIImage.FromFile("icon_star_red.png"));
		public static UIImage RedStar { get { return _redStar.Value; } }

		static Lazy<UIImage> _grayStar = new Lazy<UIImage>(() => 
			UIImage.FromFile("icon_star_grey.png"));
		public static UIImage GrayStar { get { return _grayStar.Value; } }

		static Lazy<UIImage> _bigRedStar = new Lazy<UIImage>(() => 
			UIImage.FromFile("star_red_big.png"));
		public static UIImage BigRedStar { get { return _bigRedStar.Value; } }

		static Lazy<UIImage> _bigWhiteStar = new Lazy<UIImage>(() => 
			UIImage.FromFile("star_white_big.png"));
		public static UIImage BigWhiteStar { get { return _bigWhiteStar.Value; } }

		static Lazy<UIImage> _transparentStar = new Lazy<UIImage>(() => 
			UIImage.FromFile("star_transparent.png"));
		public static UIImage TransparentStar { get { return _transparentStar.Value; } }

		static Lazy<UIImage> _whiteStar = new Lazy<UIImage>(() => 
			UIImage.FromFile("star_white.png"));
		public static UIImage WhiteStar { get { return _whiteStar.Value; } }

		static Lazy<UIImage> _grayAdd = new Lazy<UIImage>(() => 
			UIImage.FromFile("icon_greyplus.png"));
		public static UIImage GrayAdd { get { return _grayAdd.Value; } }

		static Lazy<UIImage> _backImage = new Lazy<UIImage>(() => 
			UIImage.FromFile("action_back.png"));
		public static UIImage BackImage { get { return _backImage.Value; } }

		static Lazy<UIImage> _commentArrow = new Lazy<UIImage>(() => 
			UIImage.FromFile("arrow_usercomment.png"));
		public static UIImage CommentArrow { get { return _commentArrow.Value; } }			

		static Lazy<UIImage> _checkedIcon = new Lazy<UIImage>(() =>
			UIImage.FromFile("icon_checked.png"));
		public static UIImage CheckedIcon { get { return _checkedIcon.Value; } }

		static Lazy<UIImage> _defaultUserProfile = new Lazy<UIImage>(() =>
			UIImage.FromFile("pic_defaultprofile.png"));
		public static UIImage DefaultUserProfile { get { return _defaultUserProfile.Value; } }

		/// <summary>
		/// Built from a color rather than a file, so this one needs no bundled image; the image
		/// comes from the ToImage call on UIColor.Clear.
		/// </summary>
		static Lazy<UIImage> _clearImage = new Lazy<UIImage>(() =>
			UIColor.Clear.ToImage());
		public static UIImage ClearImage { get { return _clearImage.Value; } }

		/// <summary>
		/// Reading this property also reads BackgroundGray, so the first access fills both Lazy
		/// fields, and the image stays tied to the same gray value as the color.
		/// </summary>
		static Lazy<UIImage> _backgroundColorImage = new Lazy<UIImage>(() =>
			BackgroundGray.ToImage());
		public static UIImage BackgroundColorImage { get { return _backgroundColorImage.Value; } }

		/// <summary>
		/// Sets defaults on UIAppearance proxies, which take effect for controls as they are added
		/// to a window; controls already on screen when it runs keep their old look, so it belongs
		/// early in app startup.
		/// </summary>
		public static void Apply ()
		{
			var navAppearance = UINavigationBar.Appearance;
			// The navigation bar image is not resizable and is set only for default bar metrics,
			// so other bar metrics keep the system background.
			navAppearance.SetBackgroundImage (Theme.NavigationBar, UIBarMetrics.Default);
			navAppearance.SetTitleTextAttributes(new UITextAttributes {
				TextColor = UIColor.White,
				TextShadowColor = UIColor.Clear,
			});

			// Activity indicators default to dark gray so they show up against the light
			// background color.
			var ai = UIActivityIndicatorView.Appearance;
			ai.Color = Theme.DarkGray;

			// Bar button titles get the same white-on-clear style as the navigation bar title,
			// which drops the system text shadow.
			var baiAppearance = UIBarButtonItem.Appearance;
			baiAppearance.SetTitleTextAttributes (new UITextAttributes {
				TextColor = UIColor.White,
				TextShadowColor = UIColor.Clear,
			}, UIControlState.Normal);
			// Every bar button item gets the stretchable navbar button image as its Normal
			// background; states with no image of their own are not set here.
			baiAppearance.SetBackgroundImage (Theme.NavbarButton, UIControlState.Normal, UIBarMetrics.Default);
			baiAppearance.TintColor = UIColor.White;

			// A proxy scoped to the media picker is more specific than the general one, so bar
			// buttons inside that picker get a black tint in place of the white set above.
			var baWithPickerAppearance = UIBarButtonItem.AppearanceWhenContainedIn(typeof(Xamarin.Media.MediaPickerController));
			baWithPickerAppearance.TintColor = UIColor.Black;

			// The divider image is set only for the pair of Normal states, so the divider shown
			// next to a selected segment is not set here.
			var suiAppearance = UISegmentedControl.Appearance;
			suiAppearance.SetDividerImage (Theme.SegmentedDivider, UIControlState.Normal, UIControlState.Normal, UIBarMetrics.Default);
			suiAppearance.SetBackgroundImage (Theme.SegmentedGrayButton, UIControlState.Normal, UIBarMetrics.Default);
			suiAppearance.SetBackgroundImage (Theme.SegmentedBlueButton, UIControlState.Selected, UIBarMetrics.Default);
			// Titles use the same 10-point font, white color and clear shadow in the Normal and
			// Selected states, so selecting a segment changes only its background image.
			suiAppearance.SetTitleTextAttributes (new UITextAttributes {
				Font = Theme.RegularSmallFont,
				TextColor = UIColor.White,
				TextShadowColor = UIColor.Clear,
			}, UIControlState.Normal);
			// Set again for Selected because attributes given for Normal do not carry over to the
			// Selected state on this proxy.
			suiAppearance.SetTitleTextAttributes (new UITextAttributes {
				Font = Theme.RegularSmallFont,
				TextColor = UIColor.White,
				TextShadowColor = UIColor.Clear,
			}, UIControlState.Selected);
		}

		/// <summary>
		/// Returns a configured alert without showing it; the caller must call Show and read the
		/// tapped button index from the alert's events. With yesNo true, index 0 is the decline
		/// button and index 1 is the subscribe button.
		/// </summary>
		public static UIAlertView CreateSubscribePopup (bool yesNo = true)
		{
			var aw = new UIAlertView ();
			aw.Title =  "Login Required!";
			aw.Message = "Please buy an annual subscription to view products, brands, ratings, read user reviews, and availability details. Your subscription will support the ongoing product research by the Harvest Nutrition Society!";

			if (yesNo)
			{
				aw.AddButton ("No Thanks");
				aw.AddButton ("Subscribe Now");
				// Marking index 0 as the cancel button gives the decline option the cancel role,
				// so the subscribe button is the only other choice.
				aw.CancelButtonIndex = 0;
			}
			else
			{
				// With a single button it sits at index 0, and no cancel index is set, so the
				// caller gets only a dismiss choice.
				aw.AddButton ("Ok");
			}

			return aw;
		}
	}
}
