// Stand-in for MonoTouch.UIKit (iOS UIKit), part 1: colours, fonts, images, drawing, the screen and device, attributes and enums.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	public class UIColor : NSObject
	{
		UIColor(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
		internal readonly float R, G, B, A;

		public static UIColor FromRGB(int red, int green, int blue) { return FromRGBA(red, green, blue, 255); }
		public static UIColor FromRGBA(int red, int green, int blue, int alpha) { return new UIColor(red / 255f, green / 255f, blue / 255f, alpha / 255f); }
		public static UIColor Clear { get { return new UIColor(0, 0, 0, 0); } }
		public static UIColor White { get { return new UIColor(1, 1, 1, 1); } }
		public static UIColor Black { get { return new UIColor(0, 0, 0, 1); } }
		public UIColor ColorWithAlpha(float alpha) { return new UIColor(R, G, B, alpha); }
		public CGColor CGColor { get { return new CGColor(this); } }
		public override string ToString() { return string.Format("rgba({0:0},{1:0},{2:0},{3:0.##})", R * 255, G * 255, B * 255, A); }
	}

	public class UIFont : NSObject
	{
		UIFont(string name, float size) { Name = name; PointSize = size; }
		/// <summary>
		/// Any name gives a font in this stub, unlike UIKit, which gives null for a font name it
		/// doesn't know.
		/// </summary>
		public static UIFont FromName(string name, float size) { return new UIFont(name, size); }
		public static UIFont SystemFontOfSize(float size) { return new UIFont("Helvetica", size); }
		public string Name { get; private set; }
		public float PointSize { get; private set; }
		public override string ToString() { return Name + " " + PointSize; }
	}

	/// <summary>An image keeps its bytes and its size (read from a PNG, JPEG or GIF header; 1x1 when unknown); nothing is decoded.</summary>
	public class UIImage : NSObject
	{
		internal UIImage(byte[] bytes, SizeF size, string name)
		{
			Bytes = bytes ?? new byte[0];
			Size = size;
			Name = name;
		}

		/// <summary>Loads a file of the app's folder; an image with no bytes when it is missing.</summary>
		public UIImage(string filename) : this(Read(filename), filename) { }

		UIImage(byte[] bytes, string name) : this(bytes, SizeOf(bytes), name) { }

		/// <summary>The bytes (of the file or data it came from, or of the image drawn into its context).</summary>
		internal byte[] Bytes { get; private set; }
		/// <summary>The file it came from, for the screen printout.</summary>
		internal string Name { get; private set; }

		public SizeF Size { get; private set; }

		public static UIImage FromFile(string filename)
		{
			var bytes = Read(filename);
			return bytes == null ? null : new UIImage(bytes, filename);
		}

		public static UIImage LoadFromData(NSData data)
		{
			return data == null || data.Length == 0 ? null : new UIImage(data.Content, null);
		}

		static byte[] Read(string filename)
		{
			if (string.IsNullOrEmpty(filename))
				return null;
			var path = Path.Combine(AppContext.BaseDirectory, filename);
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		static SizeF SizeOf(byte[] b)
		{
			if (b == null)
				return SizeF.Empty;
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
				return new SizeF(BigEndian(b, 16), BigEndian(b, 20));
			if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
				return new SizeF(b[6] | b[7] << 8, b[8] | b[9] << 8);
			if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
			{
				for (int i = 2; i + 9 < b.Length;)
				{
					if (b[i] != 0xFF) { i++; continue; }
					var marker = b[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
						return new SizeF(b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
					i += 2 + (b[i + 2] << 8 | b[i + 3]);
				}
			}
			return new SizeF(1, 1);
		}

		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		/// <summary>
		/// Returns the same image and ignores the cap insets, unlike UIKit, which returns a new
		/// image that stretches only the area inside those insets.
		/// </summary>
		public UIImage CreateResizableImage(UIEdgeInsets capInsets) { return this; }

		/// <summary>The same bytes at the new size.</summary>
		public UIImage Scale(SizeF newSize) { return new UIImage(Bytes, newSize, Name); }

		/// <summary>Draws into the current image context: the context's image will carry these bytes.</summary>
		public void Draw(RectangleF rect)
		{
			var context = UIGraphics.GetCurrentContext();
			if (context != null)
				context.Drawn = Bytes;
		}

		/// <summary>
		/// Both overloads give the stored bytes as they are, whatever their format and whatever the
		/// quality, unlike UIKit, which encodes the image as JPEG.
		/// </summary>
		public NSData AsJPEG() { return NSData.FromArray(Bytes); }
		public NSData AsJPEG(float compressionQuality) { return NSData.FromArray(Bytes); }

		public override string ToString() { return Name ?? ("image " + Size.Width + "x" + Size.Height); }
	}

	/// <summary>Image contexts, one stack per thread as in iOS.</summary>
	public static class UIGraphics
	{
		[ThreadStatic] static Stack<CGContext> _contexts;

		static Stack<CGContext> Contexts { get { return _contexts ?? (_contexts = new Stack<CGContext>()); } }

		public static void BeginImageContext(SizeF size) { Contexts.Push(new CGContext(size)); }
		/// <summary>
		/// Opaque and scale are ignored in this stub, unlike UIKit, which makes the context's image
		/// at that scale (0 meaning the screen's scale).
		/// </summary>
		public static void BeginImageContextWithOptions(SizeF size, bool opaque, float scale) { BeginImageContext(size); }
		public static CGContext GetCurrentContext() { return Contexts.Count == 0 ? null : Contexts.Peek(); }
		public static void EndImageContext() { if (Contexts.Count > 0) Contexts.Pop(); }

		/// <summary>An image of the context's size carrying the bytes of what was drawn into it.</summary>
		public static UIImage GetImageFromCurrentImageContext()
		{
			var context = GetCurrentContext();
			return context == null ? null : new UIImage(context.Drawn, context.Size, null);
		}
	}

	public struct UIEdgeInsets
	{
		public UIEdgeInsets(float top, float left, float bottom, float right) { Top = top; Left = left; Bottom = bottom; Right = right; }
		public float Top, Left, Bottom, Right;
	}

	/// <summary>An iPhone 5 (4-inch, Retina).</summary>
	public class UIScreen : NSObject
	{
		public static UIScreen MainScreen { get; } = new UIScreen();
		public RectangleF Bounds { get { return new RectangleF(0, 0, 320, 568); } }
		public RectangleF ApplicationFrame { get { return new RectangleF(0, 20, 320, 548); } }
		public float Scale { get { return 2f; } }
	}

	/// <summary>An iPhone on iOS 7.1.</summary>
	public class UIDevice : NSObject
	{
		public static UIDevice CurrentDevice { get; } = new UIDevice();
		public UIUserInterfaceIdiom UserInterfaceIdiom { get { return UIUserInterfaceIdiom.Phone; } }
		public bool CheckSystemVersion(int major, int minor) { return major < 7 || major == 7 && minor <= 1; }
	}

	public class UITextAttributes
	{
		public UIFont Font { get; set; }
		public UIColor TextColor { get; set; }
		public UIColor TextShadowColor { get; set; }
	}

	public class UIStringAttributes
	{
		public UIFont Font { get; set; }
		public UIColor ForegroundColor { get; set; }
		public NSDictionary Dictionary
		{
			get
			{
				var d = new NSMutableDictionary();
				if (Font != null) d.Add(new NSString("NSFont"), Font);
				if (ForegroundColor != null) d.Add(new NSString("NSColor"), ForegroundColor);
				return d;
			}
		}
	}

	public class UIEvent : NSObject { }

	[Flags]
	public enum UIControlState { Normal = 0, Highlighted = 1, Disabled = 2, Selected = 4 }

	[Flags]
	public enum UIControlEvent
	{
		TouchDown = 1 << 0, TouchUpInside = 1 << 6, TouchUpOutside = 1 << 7, ValueChanged = 1 << 12,
		EditingDidBegin = 1 << 16, EditingChanged = 1 << 17, EditingDidEnd = 1 << 18,
	}

	public enum UIBarMetrics { Default, LandscapePhone }
	public enum UIViewContentMode { ScaleToFill, ScaleAspectFit, ScaleAspectFill, Redraw, Center }
	[Flags] public enum UIViewAnimationOptions { None = 0, TransitionCurlUp = 3 << 20 }
	[Flags] public enum UIInterfaceOrientationMask { Portrait = 2, LandscapeLeft = 16, LandscapeRight = 8, PortraitUpsideDown = 4, All = 30 }
	public enum UIUserInterfaceIdiom { Phone, Pad }
	public enum UIButtonType { Custom, RoundedRect }
	public enum UILineBreakMode { WordWrap, CharacterWrap, Clip, HeadTruncation, TailTruncation, MiddleTruncation }
	public enum UITextAlignment { Left, Center, Right }
	public enum UIBarButtonItemStyle { Plain, Bordered, Done }
	public enum UIBarButtonSystemItem { Done, Cancel, Edit, Save, Add, FlexibleSpace, FixedSpace }
	public enum UITableViewStyle { Plain, Grouped }
	public enum UITableViewCellStyle { Default, Value1, Value2, Subtitle }
	public enum UITableViewCellSeparatorStyle { None, SingleLine }
	public enum UITableViewScrollPosition { None, Top, Middle, Bottom }
	public enum UITableViewRowAnimation { Fade, Right, Left, Top, Bottom, None, Middle, Automatic = 100 }
	public enum UIReturnKeyType { Default, Go, Google, Join, Next, Route, Search, Send, Yahoo, Done, EmergencyCall }
	public enum UIKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, Url, NumberPad, PhonePad, NamePhonePad, EmailAddress }
	public enum UITextAutocapitalizationType { None, Words, Sentences, AllCharacters }
	public enum UITextFieldViewMode { Never, WhileEditing, UnlessEditing, Always }
	public enum UIControlContentVerticalAlignment { Center, Top, Bottom, Fill }
	public enum UIAlertViewStyle { Default, SecureTextInput, PlainTextInput, LoginAndPasswordInput }
}
