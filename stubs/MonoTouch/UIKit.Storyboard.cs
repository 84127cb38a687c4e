// Stand-in for iOS's storyboard loader (UIStoryboard reading Interface Builder's XML): scenes, views, outlets, segues, actions, prototype cells.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	public partial class UIStoryboard
	{
		internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>What the storyboard made for a controller or a cell, by element id (simulator paths may name them).</summary>
		internal static readonly ConditionalWeakTable<object, Dictionary<string, object>> Objects = new ConditionalWeakTable<object, Dictionary<string, object>>();

		XElement _document;
		readonly Dictionary<string, XElement> _scenes = new Dictionary<string, XElement>(); // controller elements by storyboardIdentifier and id

		partial void Load()
		{
			// Reads the XML .storyboard file from the app's base directory, whereas iOS loads the
			// compiled storyboard from the app bundle.
			_document = XDocument.Load(Path.Combine(AppContext.BaseDirectory, Name + ".storyboard")).Root;
			foreach (var e in _document.Descendants().Where(e => e.Name.LocalName.EndsWith("Controller") && e.Name.LocalName != "searchDisplayController"))
				foreach (var key in new[] { A(e, "id"), A(e, "storyboardIdentifier") }.Where(k => k != null))
					_scenes[key] = e;
		}

		/// <summary>The class of an element: label is UILabel, tableView UITableView…</summary>
		static Type Kind(string name) { return typeof(UIView).Assembly.GetType("MonoTouch.UIKit.UI" + char.ToUpper(name[0]) + name.Substring(1)) ?? typeof(UIView); }
		static string A(XElement e, string name) { return (string)e.Attribute(name); }
		static IEnumerable<XElement> Connections(XElement e, string kind) { return e.Elements("connections").Elements(kind); }
		static Dictionary<string, object> ObjectsOf(object owner) { return Objects.GetValue(owner, _ => new Dictionary<string, object>()); }
		static object Find(Dictionary<string, object> objects, string id) { return id != null && objects.TryGetValue(id, out var value) ? value : null; }
		XElement Scene(string identifier) { return identifier != null && _scenes.TryGetValue(identifier, out var e) ? e : null; }

		string IdentifierOf(string elementId)
		{
			var scene = Scene(elementId) ?? throw new InvalidOperationException("Storyboard (" + Name + ") has no scene '" + elementId + "'");
			return A(scene, "storyboardIdentifier") ?? A(scene, "id");
		}

		partial void InitialIdentifier(ref string identifier)
		{
			if (_document != null && A(_document, "initialViewController") != null)
				identifier = IdentifierOf(A(_document, "initialViewController"));
		}

		partial void ResolveClass(string identifier, ref Type type)
		{
			var scene = Scene(identifier);
			if (scene != null)
				type = A(scene, "customClass") != null ? Registrar.Find(A(scene, "customClass"), typeof(UIViewController))
					: scene.Name.LocalName == "navigationController" ? typeof(UINavigationController) : typeof(UIViewController);
		}

		/// <summary>Right after construction (iOS decodes them with the controller): its navigation item and bar button items, a navigation controller's root.</summary>
		partial void Connect(UIViewController controller)
		{
			var scene = Scene(controller.StoryboardIdentifier);
			if (scene == null)
				return;
			var objects = ObjectsOf(controller);
			objects[A(scene, "id")] = controller;
			foreach (var item in scene.Elements("navigationItem"))
			{
				var navigationItem = controller.NavigationItem;
				objects[A(item, "id") ?? "navigationItem"] = navigationItem;
				navigationItem.Title = navigationItem.Title ?? A(item, "title");
				foreach (var b in item.Elements("barButtonItem"))
				{
					// Only the title is taken; a system item, style or image in the element is
					// ignored, unlike iOS, which decodes them all.
					var button = new UIBarButtonItem { Title = A(b, "title") };
					objects[A(b, "id") ?? A(b, "key")] = button;
					if (A(b, "key") == "leftBarButtonItem") navigationItem.LeftBarButtonItem = button;
					if (A(b, "key") == "rightBarButtonItem") navigationItem.RightBarButtonItem = button;
					Wire(b, button, controller, objects);
				}
			}
			var root = Connections(scene, "segue").FirstOrDefault(s => A(s, "relationship") == "rootViewController");
			if (controller is UINavigationController navigation && root != null)
				navigation.SetViewControllers(new[] { InstantiateViewController(IdentifierOf(A(root, "destination"))) }, false);
		}

		partial void LoadSceneView(UIViewController controller)
		{
			var scene = Scene(controller.StoryboardIdentifier);
			if (scene == null)
				return;
			var objects = ObjectsOf(controller);
			var made = new List<NSObject>();
			var element = scene.Elements("view").FirstOrDefault(v => A(v, "key") == "view");
			var view = element == null ? new UIView() : Build(element, objects, controller, made, null, null);
			// Frames in the storyboard are never read: the root view fills the screen and Build
			// leaves subviews at their default frames, while iOS restores each saved frame.
			view.Frame = UIScreen.MainScreen.Bounds;
			controller.View = view;
			foreach (var sdc in scene.Parent.Elements("searchDisplayController"))
			{
				var outlets = Connections(sdc, "outlet").ToDictionary(o => A(o, "property"), o => Find(objects, A(o, "destination")));
				objects[A(sdc, "id")] = new UISearchDisplayController(outlets.GetValueOrDefault("searchBar") as UISearchBar ?? new UISearchBar(),
					outlets.GetValueOrDefault("searchContentsController") as UIViewController ?? controller);
			}
			ConnectOutlets(controller, scene, objects);
			made.ForEach(o => o.AwakeFromNib());
		}

		partial void FindSegue(UIViewController source, string identifier, ref UIStoryboardSegue segue)
		{
			var scene = Scene(source.StoryboardIdentifier);
			var element = scene == null ? null : Connections(scene, "segue").FirstOrDefault(s => A(s, "identifier") == identifier);
			if (element != null)
				segue = MakeSegue(element, source);
		}

		/// <summary>Every segue makes a new destination.</summary>
		UIStoryboardSegue MakeSegue(XElement element, UIViewController source)
		{
			var destination = InstantiateViewController(IdentifierOf(A(element, "destination")));
			return new UIStoryboardSegue(A(element, "identifier"), source, destination) { Kind = A(element, "kind") };
		}

		/// <summary>A view element and its subviews; in a cell, the label its prototype names in textLabel is the cell's TextLabel.</summary>
		UIView Build(XElement e, Dictionary<string, object> objects, UIViewController controller, List<NSObject> made, UITableViewCell cell, string textLabel)
		{
			var custom = A(e, "customClass") == null ? null : Registrar.Find(A(e, "customClass"), typeof(UIView));
			var view = cell != null && textLabel != null && A(e, "id") == textLabel ? cell.TextLabel
				: New(custom ?? Kind(e.Name.LocalName)) as UIView ?? new UIView();
			if (custom != null)
				made.Add(view);
			switch (view)
			{
				case UILabel label: label.Text = A(e, "text"); break;
				case UITextView textView: textView.Text = A(e, "text"); break;
				case UITextField field: field.Text = A(e, "text"); field.Placeholder = A(e, "placeholder"); field.SecureTextEntry = A(e, "secureTextEntry") == "YES"; break;
				case UISearchBar bar: bar.Placeholder = A(e, "placeholder"); break;
				case UIImageView image: image.Image = A(e, "image") == null ? null : UIImage.FromFile(A(e, "image")); break;
				case UIButton button:
					foreach (var state in e.Elements("state").Where(s => A(s, "key") == "normal"))
						button.SetTitle(A(state, "title"), UIControlState.Normal);
					break;
				case UISegmentedControl segments:
					foreach (var segment in e.Elements("segments").Elements("segment"))
						segments.InsertSegment(A(segment, "title"), segments.NumberOfSegments, false);
					if (A(e, "selectedSegmentIndex") != null)
						segments.SelectedSegment = int.Parse(A(e, "selectedSegmentIndex"));
					break;
				case UITableView table:
					foreach (var prototype in e.Elements("prototypes").Elements("tableViewCell"))
						table.Prototypes[A(prototype, "reuseIdentifier")] = () => MakeCell(prototype, controller);
					foreach (var header in e.Elements("view").Where(v => A(v, "key") == "tableHeaderView"))
						table.TableHeaderView = Build(header, objects, controller, made, cell, textLabel);
					break;
			}
			view.Hidden = A(e, "hidden") == "YES";
			if (A(e, "id") != null)
				objects[A(e, "id")] = view;
			foreach (var child in e.Elements("subviews").Elements())
			{
				var subview = Build(child, objects, controller, made, cell, textLabel);
				if (subview.Superview == null)
					view.AddSubview(subview);
			}
			Wire(e, view, controller, objects);
			return view;
		}

		/// <summary>A new cell of the prototype: its content view, its outlets, then AwakeFromNib.</summary>
		UITableViewCell MakeCell(XElement e, UIViewController controller)
		{
			var custom = A(e, "customClass") == null ? null : Registrar.Find(A(e, "customClass"), typeof(UITableViewCell));
			var cell = (UITableViewCell)New(custom ?? typeof(UITableViewCell));
			// Only the Value1 style is recognized; Subtitle and Value2 prototypes become Default
			// cells here, while iOS keeps their style.
			cell.Style = A(e, "style") == "IBUITableViewCellStyleValue1" ? UITableViewCellStyle.Value1 : UITableViewCellStyle.Default;
			cell.ReuseIdentifier = new NSString(A(e, "reuseIdentifier"));
			var objects = ObjectsOf(cell);
			objects[A(e, "id") ?? "cell"] = cell;
			var made = new List<NSObject>();
			foreach (var content in e.Elements("tableViewCellContentView"))
			{
				objects[A(content, "id") ?? "contentView"] = cell.ContentView;
				foreach (var child in content.Elements("subviews").Elements())
				{
					var subview = Build(child, objects, controller, made, cell, A(e, "textLabel"));
					if (subview.Superview == null)
						cell.ContentView.AddSubview(subview);
				}
			}
			ConnectOutlets(cell, e, objects);
			made.ForEach(o => o.AwakeFromNib());
			cell.AwakeFromNib();
			return cell;
		}

		/// <summary>A control's (TouchUpInside) or bar button item's (Clicked) segues, from the scene's controller, and actions.</summary>
		void Wire(XElement e, object target, UIViewController controller, Dictionary<string, object> objects)
		{
			foreach (var c in e.Elements("connections").Elements())
			{
				EventHandler handler;
				if (c.Name.LocalName == "segue")
					handler = (sender, args) => MakeSegue(c, controller).Perform();
				else if (c.Name.LocalName == "action")
					handler = (sender, args) => Act(Find(objects, A(c, "destination")) ?? controller, A(c, "selector"), sender);
				else
					continue;
				// Every segue and action is hooked to TouchUpInside whatever event the connection
				// names, while iOS uses the connection's own event type.
				if (target is UIBarButtonItem item)
					item.Clicked += handler;
				else if (target is UIControl control)
					control.AddTarget(handler, UIControlEvent.TouchUpInside);
			}
		}

		/// <summary>Calls the method carrying [Action(selector)], with the sender if it takes one.</summary>
		static void Act(object target, string selector, object sender)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				// Besides the selector in [Action], a method whose name equals the selector
				// without its trailing colon also matches, which iOS, matching selectors only,
				// would not do.
				var method = t.GetMethods(Members).FirstOrDefault(m => m.GetCustomAttribute<ActionAttribute>()?.Selector == selector || m.Name == selector.TrimEnd(':'));
				if (method != null)
				{
					Call(() => method.Invoke(target, method.GetParameters().Length == 0 ? new object[0] : new[] { sender }));
					return;
				}
			}
			throw new InvalidOperationException(target.GetType().Name + " has no action '" + selector + "'");
		}

		static object Call(Func<object> call)
		{
			try { return call(); }
			catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); throw; }
		}

		/// <summary>The storyboard's outlets, then every [Outlet] still empty: a new view of its declared type.</summary>
		static void ConnectOutlets(object target, XElement element, Dictionary<string, object> objects)
		{
			foreach (var o in Connections(element, "outlet"))
			{
				var value = Find(objects, A(o, "destination"));
				var member = Member(target.GetType(), A(o, "property"));
				if (value == null || member == null || !TypeOf(member).IsInstanceOfType(value))
					throw new InvalidOperationException("Storyboard: can't connect outlet " + A(o, "property") + " of " + target.GetType().Name);
				SetValue(member, target, value);
			}
			// Outlets the storyboard doesn't connect get a fresh object of their type here,
			// whereas iOS leaves them null.
			for (var t = target.GetType(); t != null && t != typeof(NSObject); t = t.BaseType)
				foreach (var m in t.GetProperties(Members).Where(p => p.CanWrite).Cast<MemberInfo>().Concat(t.GetFields(Members)))
					if (m.IsDefined(typeof(OutletAttribute)) && GetValue(m, target) == null && New(TypeOf(m)) is object value)
						SetValue(m, target, value);
		}

		/// <summary>A property or field by name on the type or its bases (exact name first, then ignoring case).</summary>
		internal static MemberInfo Member(Type type, string name)
		{
			foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
				for (var t = type; t != null; t = t.BaseType)
				{
					var m = t.GetProperties(Members).Where(p => p.GetIndexParameters().Length == 0).Cast<MemberInfo>().Concat(t.GetFields(Members))
						.FirstOrDefault(x => string.Equals(x.Name, name, comparison));
					if (m != null)
						return m;
				}
			return null;
		}

		internal static Type TypeOf(MemberInfo m) { return (m as PropertyInfo)?.PropertyType ?? ((FieldInfo)m).FieldType; }
		internal static object GetValue(MemberInfo m, object target) { return Call(() => m is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)m).GetValue(target)); }
		static void SetValue(MemberInfo m, object target, object value) { if (m is PropertyInfo p) p.SetValue(target, value); else ((FieldInfo)m).SetValue(target, value); }

		/// <summary>A new object of the type by its parameterless, (IntPtr) or (RectangleF) constructor; null when it has none.</summary>
		static object New(Type type)
		{
			foreach (var args in new[] { new object[0], new object[] { IntPtr.Zero }, new object[] { RectangleF.Empty } })
			{
				var ctor = type.IsAbstract ? null : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null);
				if (ctor != null)
					return Call(() => ctor.Invoke(args));
			}
			return null;
		}
	}
}
