// Stand-in for MonoTouch.UIKit (iOS UIKit), part 3: controls (buttons, text fields and views, segments, switches, page controls) and bar button items.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	public delegate bool UITextFieldCondition(UITextField textField);
	public delegate bool UITextViewCondition(UITextView textView);

	/// <summary>
	/// A control keeps its handlers per control event; SendActionForControlEvents calls them.
	/// The simulator touches a control with SimulateTap (TouchDown, then TouchUpInside).
	/// </summary>
	public class UIControl : UIView
	{
		readonly List<KeyValuePair<UIControlEvent, EventHandler>> _targets = new List<KeyValuePair<UIControlEvent, EventHandler>>();

		public UIControl() { }
		public UIControl(RectangleF frame) : base(frame) { }
		public UIControl(IntPtr handle) : base(handle) { }

		public bool Enabled { get; set; } = true;
		public bool Selected { get; set; }
		public bool Highlighted { get; set; }
		public UIControlContentVerticalAlignment VerticalAlignment { get; set; }

		public void AddTarget(EventHandler notification, UIControlEvent events)
		{
			if (notification != null)
				_targets.Add(new KeyValuePair<UIControlEvent, EventHandler>(events, notification));
		}

		public void RemoveTarget(EventHandler notification, UIControlEvent events)
		{
			var index = _targets.FindLastIndex(t => t.Key == events && t.Value == notification);
			if (index >= 0)
				_targets.RemoveAt(index);
		}

		public void SendActionForControlEvents(UIControlEvent events)
		{
			foreach (var target in _targets.Where(t => (t.Key & events) != 0).ToArray())
				target.Value(this, EventArgs.Empty);
		}

		public event EventHandler TouchDown { add { AddTarget(value, UIControlEvent.TouchDown); } remove { RemoveTarget(value, UIControlEvent.TouchDown); } }
		public event EventHandler TouchUpInside { add { AddTarget(value, UIControlEvent.TouchUpInside); } remove { RemoveTarget(value, UIControlEvent.TouchUpInside); } }
		public event EventHandler TouchUpOutside { add { AddTarget(value, UIControlEvent.TouchUpOutside); } remove { RemoveTarget(value, UIControlEvent.TouchUpOutside); } }
		public event EventHandler ValueChanged { add { AddTarget(value, UIControlEvent.ValueChanged); } remove { RemoveTarget(value, UIControlEvent.ValueChanged); } }
		public event EventHandler EditingDidBegin { add { AddTarget(value, UIControlEvent.EditingDidBegin); } remove { RemoveTarget(value, UIControlEvent.EditingDidBegin); } }

		/// <summary>The user touches the control: TouchDown, then TouchUpInside.</summary>
		internal void SimulateTap()
		{
			SendActionForControlEvents(UIControlEvent.TouchDown);
			SendActionForControlEvents(UIControlEvent.TouchUpInside);
		}
	}

	public class UIButton : UIControl
	{
		readonly Dictionary<UIControlState, string> _titles = new Dictionary<UIControlState, string>();
		readonly Dictionary<UIControlState, NSAttributedString> _attributedTitles = new Dictionary<UIControlState, NSAttributedString>();
		readonly UILabel _titleLabel = new UILabel();
		readonly UIImageView _imageView = new UIImageView();

		public UIButton() { }
		public UIButton(RectangleF frame) : base(frame) { }
		/// <summary>
		/// The type argument is ignored here, so every button is the same kind; UIKit builds a
		/// button of the given type, such as a system or detail-disclosure button.
		/// </summary>
		public UIButton(UIButtonType type) { }
		public UIButton(IntPtr handle) : base(handle) { }

		public static UIButton FromType(UIButtonType type) { return new UIButton(type); }

		public UIImageView ImageView { get { return _imageView; } }
		public UIFont Font { get { return _titleLabel.Font; } set { _titleLabel.Font = value; } }

		static T ForState<T>(Dictionary<UIControlState, T> values, UIControlState state) where T : class
		{
			T value;
			return values.TryGetValue(state, out value) || values.TryGetValue(UIControlState.Normal, out value) ? value : null;
		}

		UIControlState State
		{
			get { return !Enabled ? UIControlState.Disabled : Selected ? UIControlState.Selected : Highlighted ? UIControlState.Highlighted : UIControlState.Normal; }
		}

		public void SetTitle(string title, UIControlState forState)
		{
			_titles[forState] = title;
			_titleLabel.Text = CurrentTitle;
		}

		public string Title(UIControlState state)
		{
			var attributed = ForState(_attributedTitles, state);
			return attributed != null ? attributed.Value : ForState(_titles, state);
		}

		public string CurrentTitle { get { return Title(State); } }

		public void SetAttributedTitle(NSAttributedString title, UIControlState state)
		{
			_attributedTitles[state] = title;
			_titleLabel.Text = CurrentTitle;
		}

		/// <summary>
		/// Does nothing in this stub, unlike UIKit, which keeps a title color per state and shows
		/// it on the title label.
		/// </summary>
		public void SetTitleColor(UIColor color, UIControlState forState) { }
		/// <summary>The normal image is shown in ImageView.</summary>
		public void SetImage(UIImage image, UIControlState forState) { if (forState == UIControlState.Normal) _imageView.Image = image; }
		/// <summary>
		/// Empty body: UIKit draws the given background image for the state, but here the image is
		/// dropped.
		/// </summary>
		public void SetBackgroundImage(UIImage image, UIControlState forState) { }
	}

	public class UITextField : UIControl
	{
		public static readonly NSString TextFieldTextDidChangeNotification = new NSString("UITextFieldTextDidChangeNotification");

		public UITextField() { }
		public UITextField(RectangleF frame) : base(frame) { }
		public UITextField(IntPtr handle) : base(handle) { }

		public string Text { get; set; }
		public string Placeholder { get; set; }
		public UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
		public UIColor TextColor { get; set; }
		public UIImage Background { get; set; }
		public UIView LeftView { get; set; }
		public UITextFieldViewMode LeftViewMode { get; set; }
		public UIView RightView { get; set; }
		public UITextFieldViewMode RightViewMode { get; set; }
		public bool SecureTextEntry { get; set; }
		public UIKeyboardType KeyboardType { get; set; }
		public UITextAutocapitalizationType AutocapitalizationType { get; set; }
		public UIReturnKeyType ReturnKeyType { get; set; }
		public UIView InputAccessoryView { get; set; }
		public UITextFieldCondition ShouldReturn { get; set; }

		public override bool CanBecomeFirstResponder { get { return Enabled; } }
		internal override void DidBecomeFirstResponder() { SendActionForControlEvents(UIControlEvent.EditingDidBegin); }
		internal override void DidResignFirstResponder() { SendActionForControlEvents(UIControlEvent.EditingDidEnd); }

		/// <summary>The user edits the field: it becomes first responder, takes the text, sends EditingChanged and posts its change notification.</summary>
		internal void SimulateTyping(string text)
		{
			BecomeFirstResponder();
			Text = text;
			SendActionForControlEvents(UIControlEvent.EditingChanged);
			NSNotificationCenter.DefaultCenter.PostNotificationName(TextFieldTextDidChangeNotification, this);
		}

		/// <summary>The user presses Return: the field's ShouldReturn is asked.</summary>
		internal void SimulateReturn()
		{
			var shouldReturn = ShouldReturn;
			if (shouldReturn != null)
				shouldReturn(this);
		}
	}

	public class UITextView : UIScrollView
	{
		public static readonly NSString TextDidChangeNotification = new NSString("UITextViewTextDidChangeNotification");

		public UITextView() { }
		public UITextView(RectangleF frame) : base(frame) { }
		public UITextView(IntPtr handle) : base(handle) { }

		public string Text { get; set; }
		public UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
		public UIColor TextColor { get; set; }
		public UIView InputAccessoryView { get; set; }
		public UITextViewCondition ShouldBeginEditing { get; set; }

		public override bool CanBecomeFirstResponder { get { return true; } }

		public override bool BecomeFirstResponder()
		{
			if (IsFirstResponder)
				return true;
			var should = ShouldBeginEditing;
			return (should == null || should(this)) && base.BecomeFirstResponder();
		}

		/// <summary>The user edits the view: it becomes first responder, takes the text and posts its change notification.</summary>
		internal void SimulateTyping(string text)
		{
			BecomeFirstResponder();
			Text = text;
			NSNotificationCenter.DefaultCenter.PostNotificationName(TextDidChangeNotification, this);
		}
	}

	public class UISegmentedControl : UIControl
	{
		readonly List<string> _segments = new List<string>();

		public UISegmentedControl() { }
		public UISegmentedControl(RectangleF frame) : base(frame) { }
		public UISegmentedControl(IntPtr handle) : base(handle) { }

		/// <summary>
		/// A plain instance in this stub: properties set on it reach no other segmented control,
		/// while UIKit's appearance proxy applies them to the instances it styles.
		/// </summary>
		public static UISegmentedControl Appearance { get; } = new UISegmentedControl();

		public int SelectedSegment { get; set; } = -1;
		public int NumberOfSegments { get { return _segments.Count; } }
		public void InsertSegment(string title, int pos, bool animated) { _segments.Insert(Math.Max(0, Math.Min(pos, _segments.Count)), title); }
		public string TitleAt(int segment) { return segment >= 0 && segment < _segments.Count ? _segments[segment] : null; }

		/// <summary>
		/// These three setters ignore their arguments, whereas UIKit stores divider images,
		/// background images and text attributes for the given states and metrics.
		/// </summary>
		public void SetDividerImage(UIImage dividerImage, UIControlState leftSegmentState, UIControlState rightSegmentState, UIBarMetrics barMetrics) { }
		public void SetBackgroundImage(UIImage backgroundImage, UIControlState state, UIBarMetrics barMetrics) { }
		public void SetTitleTextAttributes(UITextAttributes attributes, UIControlState state) { }

		/// <summary>The user chooses segment <paramref name="index"/>: ValueChanged.</summary>
		internal void SimulateChoose(int index)
		{
			SelectedSegment = index;
			SendActionForControlEvents(UIControlEvent.ValueChanged);
		}
	}

	public class UISwitch : UIControl
	{
		public UISwitch() { }
		public UISwitch(RectangleF frame) : base(frame) { }
		public UISwitch(IntPtr handle) : base(handle) { }

		public bool On { get; set; }

		/// <summary>The user flips the switch: ValueChanged.</summary>
		internal void SimulateFlip(bool on)
		{
			On = on;
			SendActionForControlEvents(UIControlEvent.ValueChanged);
		}
	}

	public class UIPageControl : UIControl
	{
		public UIPageControl() { }
		public UIPageControl(RectangleF frame) : base(frame) { }
		public UIPageControl(IntPtr handle) : base(handle) { }

		public int Pages { get; set; }
		/// <summary>
		/// Stored as given, with no range check; UIKit pins the current page between 0 and Pages
		/// minus 1.
		/// </summary>
		public int CurrentPage { get; set; }
		public UIColor PageIndicatorTintColor { get; set; }
		public UIColor CurrentPageIndicatorTintColor { get; set; }
	}

	/// <summary>A bar button item; the simulator clicks it with SimulateClick (Clicked).</summary>
	public class UIBarButtonItem : NSObject
	{
		public UIBarButtonItem() { }
		public UIBarButtonItem(IntPtr handle) : base(handle) { }

		public UIBarButtonItem(UIImage image, UIBarButtonItemStyle style, EventHandler handler)
		{
			Image = image;
			Style = style;
			if (handler != null) Clicked += handler;
		}

		public UIBarButtonItem(string title, UIBarButtonItemStyle style, EventHandler handler)
		{
			Title = title;
			Style = style;
			if (handler != null) Clicked += handler;
		}

		public UIBarButtonItem(UIBarButtonSystemItem systemItem) : this(systemItem, null) { }

		public UIBarButtonItem(UIBarButtonSystemItem systemItem, EventHandler handler)
		{
			SystemItem = systemItem;
			if (handler != null) Clicked += handler;
		}

		public static UIBarButtonItem Appearance { get; } = new UIBarButtonItem();
		/// <summary>
		/// The containers are ignored and each call gives a new ordinary item, so nothing set on it
		/// styles any other item; UIKit returns an appearance proxy limited to those containers.
		/// </summary>
		public static UIBarButtonItem AppearanceWhenContainedIn(params Type[] containers) { return new UIBarButtonItem(); }

		public string Title { get; set; }
		public UIImage Image { get; set; }
		public UIBarButtonItemStyle Style { get; set; }
		internal UIBarButtonSystemItem? SystemItem { get; private set; }
		public bool Enabled { get; set; } = true;
		public UIColor TintColor { get; set; }

		public event EventHandler Clicked;

		/// <summary>
		/// Both setters ignore their arguments, unlike UIKit, which keeps a background image and
		/// text attributes per state.
		/// </summary>
		public void SetBackgroundImage(UIImage backgroundImage, UIControlState state, UIBarMetrics barMetrics) { }
		public void SetTitleTextAttributes(UITextAttributes attributes, UIControlState state) { }

		/// <summary>The user taps the item: Clicked (nothing when it is disabled).</summary>
		internal void SimulateClick()
		{
			var handler = Clicked;
			if (Enabled && handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
