// Stand-in for MonoTouch.Foundation (iOS Foundation): objects, strings, data, URLs, dictionaries, notifications, user defaults, the bundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;
using MonoTouch.UIKit;

namespace MonoTouch.Foundation
{
	public delegate void NSAction();

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute() { }
		public RegisterAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class OutletAttribute : Attribute
	{
		public OutletAttribute() { }
		public OutletAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ActionAttribute : Attribute
	{
		public ActionAttribute() { }
		public ActionAttribute(string selector) { Selector = selector; }
		public string Selector { get; set; }
	}

	public class NSObject : IDisposable
	{
		public NSObject() { }
		/// <summary>
		/// The handle is ignored here; in MonoTouch it binds the object to its native counterpart.
		/// </summary>
		public NSObject(IntPtr handle) { }

		public virtual void AwakeFromNib() { }

		public void BeginInvokeOnMainThread(NSAction action) { PostToMain(() => action()); }

		/// <summary>Posts to the main loop's context (the simulator's), else the current one, else runs at once.</summary>
		internal static void PostToMain(Action action)
		{
			// With neither context set, the action runs at once on the calling thread, where iOS
			// always queues it onto the main thread.
			var context = UIApplication.MainContext ?? SynchronizationContext.Current;
			if (context != null)
				context.Post(_ => action(), null);
			else
				action();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) { }
	}

	public class NSString : NSObject
	{
		readonly string _value;
		public NSString(string value) { _value = value ?? string.Empty; }
		public static explicit operator NSString(string value) { return value == null ? null : new NSString(value); }
		public static implicit operator string(NSString value) { return value == null ? null : value._value; }
		public override string ToString() { return _value; }
		public override bool Equals(object obj) { return obj is NSString s && s._value == _value; }
		public override int GetHashCode() { return _value.GetHashCode(); }
	}

	public class NSNumber : NSObject
	{
		internal readonly object Value;
		internal NSNumber(object value) { Value = value; }
		public override string ToString() { return Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture); }
	}

	public class NSDecimalNumber : NSNumber
	{
		NSDecimalNumber() : base(0m) { }
	}

	public class NSLocale : NSObject
	{
		/// <summary>
		/// Never set here, so always null; iOS gives the locale's currency symbol.
		/// </summary>
		public string CurrencySymbol { get; private set; }
	}

	public class NSValue : NSObject
	{
		internal NSValue(System.Drawing.RectangleF rect) { RectangleFValue = rect; }
		public System.Drawing.RectangleF RectangleFValue { get; private set; }
	}

	public class NSArray : NSObject
	{
		internal readonly NSObject[] Items;
		internal NSArray(NSObject[] items) { Items = items; }
	}

	public class NSSet : NSObject
	{
		internal readonly List<NSObject> Items;
		public NSSet(params object[] objs)
		{
			Items = (objs ?? new object[0]).Select(o => o as NSObject ?? new NSString(Convert.ToString(o))).Distinct().ToList();
		}
	}

	public class NSDictionary : NSObject
	{
		internal readonly Dictionary<NSObject, NSObject> Items = new Dictionary<NSObject, NSObject>();

		public NSObject this[NSObject key]
		{
			get { NSObject value; return key != null && Items.TryGetValue(key, out value) ? value : null; }
			set { Items[key] = value; }
		}

		public NSObject this[NSString key]
		{
			get { return this[(NSObject)key]; }
			set { this[(NSObject)key] = value; }
		}

		public NSObject this[string key]
		{
			get { return this[(NSObject)new NSString(key)]; }
			set { this[(NSObject)new NSString(key)] = value; }
		}
	}

	public class NSMutableDictionary : NSDictionary
	{
		public void Add(NSObject key, NSObject value) { Items[key] = value; }
	}

	public class NSUrl : NSObject
	{
		public NSUrl(string url) { AbsoluteString = url; }
		/// <summary>Null for a string that is no URL, as iOS answers.</summary>
		public static NSUrl FromString(string url)
		{
			Uri uri;
			return url != null && Uri.TryCreate(url, UriKind.Absolute, out uri) ? new NSUrl(url) : null;
		}
		public string AbsoluteString { get; private set; }
		public override string ToString() { return AbsoluteString; }
	}

	public class NSData : NSObject
	{
		readonly byte[] _bytes;
		GCHandle _pin;

		NSData(byte[] bytes) { _bytes = bytes ?? new byte[0]; }

		public static NSData FromArray(byte[] bytes) { return new NSData((byte[])bytes.Clone()); }
		public static NSData FromStream(Stream stream)
		{
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return new NSData(memory.ToArray());
			}
		}

		public uint Length { get { return (uint)_bytes.Length; } }

		/// <summary>The bytes, pinned while this NSData lives.</summary>
		public IntPtr Bytes
		{
			get
			{
				if (!_pin.IsAllocated)
					_pin = GCHandle.Alloc(_bytes, GCHandleType.Pinned);
				return _pin.AddrOfPinnedObject();
			}
		}

		public byte[] ToArray() { return (byte[])_bytes.Clone(); }
		internal byte[] Content { get { return _bytes; } }

		protected override void Dispose(bool disposing)
		{
			if (_pin.IsAllocated)
				_pin.Free();
			base.Dispose(disposing);
		}

		~NSData() { Dispose(false); }
	}

	public class NSError : NSObject
	{
		/// <summary>
		/// Domain and code only feed the fallback text; unlike iOS, NSError here has no Domain or
		/// Code to read back.
		/// </summary>
		internal NSError(string domain, int code, string description)
		{
			LocalizedDescription = description ?? "The operation couldn't be completed. (" + domain + " error " + code + ".)";
		}
		public string LocalizedDescription { get; private set; }
		public override string ToString() { return LocalizedDescription; }
	}

	public struct NSRange
	{
		public NSRange(int location, int length) { Location = location; Length = length; }
		public int Location;
		public int Length;
	}

	public enum NSLigatureType { None, Default, All }
	public enum NSUnderlineStyle { None = 0, Single = 1, Thick = 2, Double = 9 }

	public class NSAttributedString : NSObject
	{
		public NSAttributedString(string str) { Value = str ?? string.Empty; }
		public NSAttributedString(string str, UIFont font = null, UIColor foregroundColor = null, UIColor backgroundColor = null,
			UIColor strokeColor = null, NSObject paragraphStyle = null, NSLigatureType ligatures = NSLigatureType.Default,
			float kerning = 0, NSUnderlineStyle underlineStyle = NSUnderlineStyle.None)
			: this(str)
		{
			// Only the font is kept; colors, kerning, underline and the other attributes are
			// dropped, where iOS applies them all.
			Font = font;
		}
		public string Value { get; private set; }
		internal UIFont Font { get; private set; }
		public override string ToString() { return Value; }
	}

	public class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableAttributedString(string str) : base(str) { }
		/// <summary>
		/// Both overloads do nothing here; iOS sets the attributes over the range.
		/// </summary>
		public void SetAttributes(NSDictionary attributes, NSRange range) { }
		public void SetAttributes(UIStringAttributes attributes, NSRange range) { }
	}

	public class NSIndexPath : NSObject
	{
		NSIndexPath(int row, int section) { Row = row; Section = section; }
		public static NSIndexPath FromRowSection(int row, int section) { return new NSIndexPath(row, section); }
		public int Row { get; private set; }
		public int Section { get; private set; }
		public override bool Equals(object obj) { return obj is NSIndexPath p && p.Row == Row && p.Section == Section; }
		public override int GetHashCode() { return Section * 100003 + Row; }
		public override string ToString() { return "[" + Section + "," + Row + "]"; }
	}

	public class NSNotification : NSObject
	{
		internal NSNotification(string name, NSDictionary userInfo)
		{
			Name = name;
			UserInfo = userInfo;
		}
		public string Name { get; private set; }
		public NSDictionary UserInfo { get; private set; }
	}

	public class NSNotificationEventArgs : EventArgs
	{
	}

	/// <summary>Observers by name (and optional sender); posting delivers at once, on the poster's thread, as iOS does.</summary>
	public class NSNotificationCenter : NSObject
	{
		public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();

		readonly List<Observer> _observers = new List<Observer>();

		class Observer : NSObject
		{
			public NSNotificationCenter Center;
			public string Name;
			public NSObject Sender;
			public Action<NSNotification> Action;
			protected override void Dispose(bool disposing) { Center.RemoveObserver(this); }
		}

		public NSObject AddObserver(NSString aName, Action<NSNotification> notify, NSObject fromObject)
		{
			var observer = new Observer { Center = this, Name = aName, Sender = fromObject, Action = notify };
			lock (_observers)
				_observers.Add(observer);
			return observer;
		}

		public NSObject AddObserver(NSString aName, Action<NSNotification> notify)
		{
			return AddObserver(aName, notify, null);
		}

		/// <summary>Forgets every observer (the simulator's relaunch).</summary>
		internal void RemoveAllObservers()
		{
			lock (_observers)
				_observers.Clear();
		}

		public void RemoveObserver(NSObject observer)
		{
			lock (_observers)
				_observers.Remove(observer as Observer);
		}

		public void PostNotificationName(string aName, NSObject anObject) { PostNotificationName(aName, anObject, null); }

		public void PostNotificationName(string aName, NSObject anObject, NSDictionary aUserInfo)
		{
			var notification = new NSNotification(aName, aUserInfo);
			Observer[] targets;
			lock (_observers)
				targets = _observers.Where(o => (o.Name == null || o.Name == aName) && (o.Sender == null || o.Sender == anObject)).ToArray();
			foreach (var observer in targets)
				observer.Action(notification);
		}
	}

	/// <summary>Values kept in a JSON file in the data folder ($WELRIZO_DATA, default "data" beside the app), so they survive a restart.</summary>
	public class NSUserDefaults : NSObject
	{
		static NSUserDefaults _standard;
		readonly string _path;
		readonly JsonObject _values;

		NSUserDefaults(string path)
		{
			_path = path;
			try { _values = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject : null; }
			catch (Exception) { _values = null; }
			_values = _values ?? new JsonObject();
		}

		public static NSUserDefaults StandardUserDefaults
		{
			get { return _standard ?? (_standard = new NSUserDefaults(Path.Combine(DataFolder, "NSUserDefaults.json"))); }
		}

		/// <summary>The simulator's data folder: $WELRIZO_DATA, else "data" in the app's folder.</summary>
		internal static string DataFolder
		{
			get
			{
				var folder = Environment.GetEnvironmentVariable("WELRIZO_DATA");
				return string.IsNullOrEmpty(folder) ? Path.Combine(AppContext.BaseDirectory, "data") : folder;
			}
		}

		/// <summary>Forgets the loaded defaults, as a restart of the app does; the next use reads the file again.</summary>
		internal static void Reload() { _standard = null; }

		T Get<T>(string key, T fallback)
		{
			lock (_values)
			{
				try
				{
					var node = _values[key];
					// A stored value of another type gives the fallback, so a string "5" read by
					// IntForKey gives 0 here, where iOS converts numeric strings.
					return node == null ? fallback : node.GetValue<T>();
				}
				catch (Exception) { return fallback; }
			}
		}

		void Set(string key, JsonNode value)
		{
			lock (_values)
			{
				_values[key] = value;
				// Each change is written to the file at once, where iOS saves defaults later on
				// its own.
				Synchronize();
			}
		}

		public string StringForKey(string defaultName) { return Get<string>(defaultName, null); }
		public int IntForKey(string defaultName) { return Get(defaultName, 0); }
		public bool BoolForKey(string defaultName) { return Get(defaultName, false); }
		public void SetString(string value, string defaultName) { Set(defaultName, value == null ? null : JsonValue.Create(value)); }
		public void SetInt(int value, string defaultName) { Set(defaultName, JsonValue.Create(value)); }
		public void SetBool(bool value, string defaultName) { Set(defaultName, JsonValue.Create(value)); }

		public bool Synchronize()
		{
			lock (_values)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(_path));
				File.WriteAllText(_path, _values.ToJsonString());
			}
			// Always true here; a failed write throws instead of giving false as iOS does.
			return true;
		}
	}

	/// <summary>The app's bundle: the app's folder (AppContext.BaseDirectory) and its Info.plist.</summary>
	public class NSBundle : NSObject
	{
		public static NSBundle MainBundle { get; } = new NSBundle();

		NSDictionary _info;

		public NSDictionary InfoDictionary
		{
			get
			{
				if (_info == null)
				{
					var path = Path.Combine(AppContext.BaseDirectory, "Info.plist");
					_info = File.Exists(path) ? (ReadPlist(XDocument.Load(path).Root.Elements().FirstOrDefault()) as NSDictionary) : null;
					_info = _info ?? new NSDictionary();
				}
				return _info;
			}
		}

		static NSObject ReadPlist(XElement e)
		{
			if (e == null)
				return null;
			switch (e.Name.LocalName)
			{
				case "dict":
					var dict = new NSMutableDictionary();
					var children = e.Elements().ToList();
					for (int i = 0; i + 1 < children.Count; i += 2)
						dict.Add(new NSString(children[i].Value), ReadPlist(children[i + 1]));
					return dict;
				case "array": return new NSArray(e.Elements().Select(ReadPlist).ToArray());
				case "true": return new NSNumber(true);
				case "false": return new NSNumber(false);
				case "integer": return new NSNumber(long.Parse(e.Value.Trim()));
				case "real": return new NSNumber(double.Parse(e.Value.Trim(), System.Globalization.CultureInfo.InvariantCulture));
				// Other tags, such as date and data, become strings here, where iOS reads them as
				// NSDate and NSData.
				default: return new NSString(e.Value);
			}
		}
	}
}
