// Stand-in for the iOS Simulator (the host that runs the app): a main loop, typed commands and the screen printed as text.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using FlyoutNavigation;
using ModernHttpClient;
using MonoTouch.FacebookConnect;
using MonoTouch.Foundation;
using Xamarin.Media;

namespace MonoTouch.UIKit
{
	public partial class UIApplication
	{
		/// <summary>Launches, then runs each line of standard input as a command, printing the screen after launch and after each.
		/// The screen goes to standard output, the app's own console output (the device log) to standard error.</summary>
		static partial void RunSimulator(string[] args, string delegateClassName, ref bool handled)
		{
			handled = true;
			var screen = Console.Out;
			Console.SetOut(Console.Error);
			screen.Write(Simulator.Start(args, delegateClassName));
			for (string line; (line = Console.ReadLine()?.Trim()) != null && line != "quit";)
				if (line.Length > 0 && !line.StartsWith("#"))
				{
					screen.Write((Console.IsInputRedirected ? "> " + line + "\n" : "") + Simulator.Run(line));
					screen.Flush();
				}
			Simulator.Stop();
			screen.Flush();
			Environment.Exit(0);
		}
	}

	/// <summary>The main loop's context: what is posted (await continuations, BeginInvokeOnMainThread…) runs on the loop's thread.</summary>
	sealed class MainLoop : SynchronizationContext
	{
		readonly Queue<Action> _queue = new Queue<Action>();
		internal Thread Owner;
		internal Action<Exception> OnError;

		/// <summary>
		/// Returns this same instance, unlike the base SynchronizationContext, which returns a new
		/// one, so every copy captured by an await or a callback posts to this one queue.
		/// </summary>
		public override SynchronizationContext CreateCopy() { return this; }

		public override void Post(SendOrPostCallback d, object state)
		{
			lock (_queue)
			{
				// Queues the callback for the loop's thread rather than the thread pool, where the
				// base SynchronizationContext sends it; PulseAll wakes a RunOne that is waiting in
				// Monitor.Wait for work.
				_queue.Enqueue(() => d(state));
				Monitor.PulseAll(_queue);
			}
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			// On the owner thread the callback runs at once; from any other thread it is posted
			// and the caller blocks on the event until the loop runs it, whereas the base
			// SynchronizationContext runs it at once on whichever thread calls.
			if (Thread.CurrentThread == Owner)
				d(state);
			else
				using (var done = new ManualResetEventSlim())
				{
					Post(_ => { try { d(state); } finally { done.Set(); } }, null);
					done.Wait();
				}
		}

		/// <summary>Runs one posted item, waiting up to <paramref name="timeout"/> ms for one; false if none came.</summary>
		internal bool RunOne(int timeout)
		{
			Action action;
			lock (_queue)
			{
				if (_queue.Count == 0 && timeout > 0)
					Monitor.Wait(_queue, timeout);
				if (_queue.Count == 0)
					return false;
				action = _queue.Dequeue();
			}
			Execute(action);
			return true;
		}

		/// <summary>Runs app code; what it throws is reported and the loop goes on.</summary>
		internal void Execute(Action action)
		{
			try { action(); }
			catch (Exception ex) { OnError(ex); }
		}
	}

	/// <summary>
	/// The simulator (README.md "Simulator commands"), on the caller's thread: Start launches the app, Run runs a command and answers
	/// what it printed (errors, exceptions) and then the screen, Stop ends the app and resets the stand-in's state.
	/// </summary>
	internal static partial class Simulator
	{
		static MainLoop _loop;
		static readonly StringBuilder Output = new StringBuilder();
		static int _urlsShown, _feedsShown;

		sealed class CommandError : Exception { public CommandError(string message) : base(message) { } }

		public static string Start(string[] args = null, string delegateClassName = "AppDelegate")
		{
			Stop();
			// A test host loads the app's assembly only when it is used: load what the loaded assemblies reference.
			foreach (var name in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetReferencedAssemblies()).ToList())
				try { Assembly.Load(name); } catch (Exception) { }
			UIApplication.MainContext = _loop = new MainLoop { OnError = Report };
			return OnLoop(() => _loop.Execute(() => UIApplication.Launch(delegateClassName)));
		}

		public static string Run(string command)
		{
			if (_loop == null)
				throw new InvalidOperationException("The simulator is not started.");
			return OnLoop(() =>
			{
				try { Command(command.Trim()); }
				catch (CommandError ex) { Output.AppendLine("error: " + ex.Message); }
				catch (Exception ex) { Report(ex); }
			});
		}

		public static void Stop()
		{
			_loop = null;
			UIApplication.MainContext = null;
			var app = UIApplication.SharedApplication;
			lock (app.Alerts) app.Alerts.Clear();
			lock (app.OpenedUrls) app.OpenedUrls.Clear();
			lock (FBWebDialogs.Feeds) FBWebDialogs.Feeds.Clear();
			app.KeyWindow = null;
			app.Delegate = null;
			UIResponder.Current = null;
			UIKeyboard.Visible = false;
			NSNotificationCenter.DefaultCenter.RemoveAllObservers();
			NSUserDefaults.Reload();
			FBSession.ActiveSession = null;
			MediaPicker.NextPhoto = null;
			_urlsShown = _feedsShown = 0;
		}

		/// <summary>Runs the step on the loop (this thread), lets its work settle, and answers the output and the screen.</summary>
		static string OnLoop(Action step)
		{
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(_loop);
			_loop.Owner = Thread.CurrentThread;
			try
			{
				Output.Clear();
				var busy = BusyThreads();
				step();
				Settle(busy);
				new Screen(false).Print(); // makes the cells on screen, which may ask for images
				Settle(busy);
				return Output + new Screen(true).Print();
			}
			finally { SynchronizationContext.SetSynchronizationContext(previous); }
		}

		/// <summary>
		/// Runs posted work until, for 80 ms, nothing is posted, no request is in flight and the thread pool runs no more work
		/// than before the step (the app parses JSON there); timers are not waited for.
		/// </summary>
		static void Settle(int busyBefore)
		{
			var total = Stopwatch.StartNew();
			var quiet = Stopwatch.StartNew();
			while (_loop != null && total.ElapsedMilliseconds < 30000 && quiet.ElapsedMilliseconds < 80)
				if (_loop.RunOne(10) || AFNetworkHandler.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0 || BusyThreads() > busyBefore)
					quiet.Restart();
		}

		static int BusyThreads()
		{
			int max, available, io;
			ThreadPool.GetMaxThreads(out max, out io);
			ThreadPool.GetAvailableThreads(out available, out io);
			return max - available;
		}

		static void Report(Exception ex)
		{
			while ((ex is TargetInvocationException || ex is AggregateException) && ex.InnerException != null)
				ex = ex.InnerException;
			Console.Error.WriteLine(ex); // the whole trace to the device log
			var at = new StackTrace(ex).GetFrames().Select(f => f.GetMethod()).FirstOrDefault(m => m?.DeclaringType != null);
			Output.AppendLine("exception: " + ex.GetType().Name + ": " + ex.Message.Replace("\n", " ") + (at == null ? "" : " (in " + at.DeclaringType.Name + "." + at.Name + ")"));
		}

		// ---- Commands ----

		static readonly string[] Usages = { "screen", "tap PATH", "type PATH TEXT", "return PATH", "select PATH S R", "segment PATH I",
			"switch PATH on|off", "alert I [TEXT]", "nav left|right|back", "menu [S R]", "mail send|cancel", "photo FILE", "wait [MS]", "quit" };

		static void Command(string line)
		{
			var words = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
			var rest = words.Length > 1 ? words[1].Trim() : "";
			var args = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			var verb = words.Length == 0 ? "" : words[0];
			var usage = Usages.FirstOrDefault(u => u.Split(' ')[0] == verb) ?? throw new CommandError("unknown command; the commands: " + string.Join(", ", Usages));
			var shape = usage.Split(' ');
			string Arg(int i) => i < args.Length && (i + 1 >= shape.Length || !shape[i + 1].Contains('|') || shape[i + 1].Split('|').Contains(args[i])) ? args[i] : throw new CommandError("usage: " + usage);
			string Text(int i) => rest.Substring(rest.IndexOf(args[i]) + args[i].Length).TrimStart();
			switch (verb)
			{
				case "wait":
					var clock = Stopwatch.StartNew();
					for (long ms = args.Length > 0 ? Number(args[0]) : 1000, left; _loop != null && (left = ms - clock.ElapsedMilliseconds) > 0;)
						_loop.RunOne((int)Math.Min(left, 50));
					break;
				case "tap":
					Tap(Resolve(Arg(0)));
					break;
				case "type":
					var target = Resolve(Arg(0));
					var text = Text(0);
					if (target is UITextField field) field.SimulateTyping(text);
					else if (target is UITextView view) view.SimulateTyping(text);
					else if (target is UISearchBar bar && bar.DisplayController != null) bar.DisplayController.SimulateTyping(text);
					else if (target is UISearchBar plain) { plain.Text = text; plain.TextField.SimulateTyping(text); }
					else throw new CommandError("can't type into " + Kind(target));
					break;
				case "return":
					As<UITextField>(Arg(0)).SimulateReturn();
					break;
				case "select":
					Select(As<UITableView>(Arg(0)), Number(Arg(1)), Number(Arg(2)));
					break;
				case "segment":
					var segments = As<UISegmentedControl>(Arg(0));
					var index = Number(Arg(1));
					segments.SimulateChoose(index < segments.NumberOfSegments ? index : throw new CommandError("it has " + segments.NumberOfSegments + " segments"));
					break;
				case "switch":
					As<UISwitch>(Arg(0)).SimulateFlip(Arg(1) == "on");
					break;
				case "alert":
					var alert = TopAlert() ?? throw new CommandError("no alert is shown");
					var button = Number(Arg(0));
					if (button >= alert.ButtonTitles.Length)
						throw new CommandError("the alert has " + alert.ButtonTitles.Length + " buttons");
					alert.SimulateClick(button, args.Length > 1 ? Text(0) : null);
					break;
				case "nav":
					Nav(Arg(0));
					break;
				case "menu":
					var flyout = Chain().OfType<FlyoutNavigationController>().FirstOrDefault() ?? throw new CommandError("no flyout menu on screen");
					if (args.Length != 0 && args.Length != 2)
						throw new CommandError("usage: " + usage);
					if (args.Length == 0 && flyout.IsOpen)
						flyout.HideMenu(); // "menu" again closes it
					else if (!flyout.IsOpen)
						flyout.ShowMenu();
					if (args.Length == 2)
						Select(flyout.NavigationTableView, Number(args[0]), Number(args[1]));
					break;
				case "mail":
					var send = Arg(0) == "send";
					(Chain().OfType<IComposer>().LastOrDefault() ?? throw new CommandError("no composer is open")).SimulateFinish(send);
					break;
				case "photo":
					var file = Path.GetFullPath(Arg(0) == null ? "" : rest);
					MediaPicker.NextPhoto = File.Exists(file) ? file : throw new CommandError("no file " + file);
					Output.AppendLine("The next photo picked is " + file);
					break;
				case "quit":
					throw new CommandError("quit ends the app (Simulator.Stop in-process)");
			}
		}

		static int Number(string text)
		{
			return int.TryParse(text, out var n) && n >= 0 ? n : throw new CommandError("'" + text + "' is not a number");
		}

		static string Kind(object o) { return o == null ? "null" : "a " + o.GetType().Name; }

		static T As<T>(string path) where T : class
		{
			var target = Resolve(path);
			return target as T ?? throw new CommandError(path + " is " + Kind(target) + ", not a " + typeof(T).Name);
		}

		static void Tap(object target)
		{
			if (target is UIControl control && !control.Enabled || target is UIBarButtonItem item && !item.Enabled)
				throw new CommandError("it is disabled");
			if (target is UIControl c)
				c.SimulateTap();
			else if (target is UIBarButtonItem i)
				i.SimulateClick();
			else if (target is UIView)
			{
				// A touch on a plain view ends on the screen's controller and its navigation controller.
				var top = Top();
				// Only the controllers get TouchesEnded, with an empty touch set and a new event,
				// unlike iOS, which hit-tests the touch and delivers it first to the view that was
				// touched.
				top.TouchesEnded(new NSSet(), new UIEvent());
				top.NavigationController?.TouchesEnded(new NSSet(), new UIEvent());
			}
			else
				throw new CommandError("can't tap " + Kind(target));
		}

		static void Select(UITableView table, int section, int row)
		{
			if (section >= table.NumberOfSections() || row >= table.NumberOfRowsInSection(section))
				throw new CommandError("no row " + row + " in section " + section);
			table.SimulateSelect(section, row);
		}

		static IAlert TopAlert()
		{
			lock (UIApplication.SharedApplication.Alerts)
				return UIApplication.SharedApplication.Alerts.LastOrDefault();
		}

		static void Nav(string which)
		{
			var top = Top();
			if (which == "back")
			{
				if (top.NavigationController?.PopViewControllerAnimated(true) == null)
					throw new CommandError("nothing to go back to");
			}
			else
				Tap((which == "left" ? top.NavigationItem.LeftBarButtonItem : top.NavigationItem.RightBarButtonItem) ?? throw new CommandError("no " + which + " bar button item"));
		}

		// ---- Controllers and paths ----

		static UIViewController Root { get { return UIApplication.SharedApplication.KeyWindow?.RootViewController; } }

		/// <summary>The controllers from the window's root to the one in front: presented ones, then front children.</summary>
		static List<UIViewController> Chain()
		{
			var chain = new List<UIViewController>();
			for (var c = Root; c != null; c = c.PresentedViewController ?? c.FrontChild)
				chain.Add(c);
			return chain;
		}

		static UIViewController Top() { return Chain().LastOrDefault() ?? throw new CommandError("nothing is on screen"); }

		/// <summary>PATH: a name (a member of the screen's controller, else of its containers; or a storyboard id), then any of
		/// .name (a member or storyboard id), /N (the Nth subview, from 0) and [S,R] (a table's cell).</summary>
		static object Resolve(string path)
		{
			object current = null;
			for (int i = 0; i < path.Length;)
			{
				var c = path[i];
				var start = c == '.' || c == '/' || c == '[' ? i + 1 : i;
				var end = c == '[' ? path.IndexOf(']', start) : path.IndexOfAny(new[] { '.', '/', '[' }, start);
				var part = path.Substring(start, (end < 0 ? path.Length : end) - start);
				i = end < 0 ? path.Length : c == '[' ? end + 1 : end;
				if (part.Length == 0 || c == '[' && end < 0 || (current == null) != (start == 0))
					throw new CommandError("bad path '" + path + "'");
				if (c == '/')
					current = current is UIView view && Number(part) < view.Subviews.Length ? view.Subviews[Number(part)] : throw new CommandError("no subview " + part + " in " + path);
				else if (c == '[')
					current = Cell(current, part, path);
				else if (current == null)
				{
					for (var owner = Top(); current == null; owner = owner.ParentViewController ?? owner.PresentingViewController ?? throw new CommandError("no '" + part + "' on " + Top().GetType().Name))
						current = Member(owner, part, false);
				}
				else
					current = Member(current, part, true) ?? throw new CommandError(part + " is null in " + path);
			}
			return current ?? throw new CommandError("bad path '" + path + "'");
		}

		static object Member(object target, string name, bool needed)
		{
			var member = UIStoryboard.Member(target.GetType(), name);
			if (member != null)
				return UIStoryboard.GetValue(member, target);
			if (UIStoryboard.Objects.TryGetValue(target, out var objects) && objects.TryGetValue(name, out var value))
				return value;
			return needed ? throw new CommandError("no '" + name + "' on " + target.GetType().Name) : null;
		}

		static object Cell(object target, string text, string path)
		{
			var parts = text.Split(',');
			if (!(target is UITableView table) || parts.Length != 2)
				throw new CommandError("bad cell [" + text + "] in " + path);
			int s = Number(parts[0].Trim()), r = Number(parts[1].Trim());
			if (s >= table.NumberOfSections() || r >= table.NumberOfRowsInSection(s))
				throw new CommandError("no row " + r + " in section " + s + " of " + path);
			return table.CellAt(NSIndexPath.FromRowSection(r, s)) ?? throw new CommandError("no cell at [" + text + "] in " + path);
		}
	}
}

namespace MonoTouch.UIKit
{
	internal static partial class Simulator
	{
		/// <summary>
		/// The screen as text: the window's controllers, the screen's controller (title, bar button items, its visible outlets and
		/// views, tables section by section), views added above it, the alert on top, an open composer, and the URLs opened and
		/// feed dialogs shown since the last screen. Each line starts with the PATH of what it shows.
		/// </summary>
		sealed class Screen
		{
			readonly StringBuilder _text = new StringBuilder();
			readonly HashSet<UIView> _printed = new HashSet<UIView>();
			readonly Dictionary<UIView, string> _names = new Dictionary<UIView, string>();
			readonly HashSet<UIView> _controllerViews;
			readonly bool _final;

			internal Screen(bool final)
			{
				_final = final;
				_controllerViews = new HashSet<UIView>(All(Root).Where(c => c.IsViewLoaded).Select(c => c.View));
			}

			void Line(int depth, string text) { _text.Append(' ', text == "" ? 0 : depth * 2).AppendLine(text); }

			internal string Print()
			{
				var chain = Chain();
				if (chain.Count == 0)
					return "(nothing on screen)\n";
				Line(0, "Window: " + Containers(chain[0]));
				foreach (var c in chain.Where(c => c.PresentedViewController != null))
					Line(0, "Presented: " + Containers(c.PresentedViewController));
				var top = chain.Last();
				Line(0, "Screen: " + top.GetType().Name + (Title(top) == null ? "" : " " + Quote(Title(top))));
				var bar = new[] { Item("left", top.NavigationItem.LeftBarButtonItem), Item("right", top.NavigationItem.RightBarButtonItem) }.Where(i => i != null);
				if (bar.Any())
					Line(1, "Bar: " + string.Join(", ", bar));
				if (top is IComposer composer)
					foreach (var line in composer.Lines.SelectMany(l => (l ?? "").Split('\n')))
						Line(1, line.TrimEnd());
				else
					Body(top);
				Overlays(chain);
				Alert();
				Seen();
				return _text.ToString();
			}

			static IEnumerable<UIViewController> All(UIViewController c)
			{
				if (c == null)
					return Enumerable.Empty<UIViewController>();
				var children = new List<UIViewController> { c.PresentedViewController };
				if (c is UINavigationController navigation)
					children.AddRange(navigation.ViewControllers);
				if (c is FlyoutNavigationController flyout)
					children.AddRange(new[] { flyout.ChildController, flyout.NavigationController });
				return new[] { c }.Concat(children.SelectMany(All));
			}

			static string Title(UIViewController c) { return c.Title ?? c.NavigationItem.Title; }

			static string Containers(UIViewController c)
			{
				if (c is FlyoutNavigationController flyout)
					return c.GetType().Name + (flyout.IsOpen ? " (menu open)" : "") + (flyout.ChildController == null ? "" : " > " + Containers(flyout.ChildController));
				if (c is UINavigationController navigation && !(c is IComposer))
					return c.GetType().Name + " [" + string.Join(" > ", navigation.ViewControllers.Select(v => Title(v) ?? v.GetType().Name)) + "]";
				return c.GetType().Name;
			}

			static string Item(string side, UIBarButtonItem item)
			{
				return item == null ? null : side + " " + (item.Title != null ? Quote(item.Title) : "(" + (item.Image?.ToString() ?? item.SystemItem?.ToString() ?? "item") + ")")
					+ (item.Enabled ? "" : " (disabled)");
			}

			static string Quote(string text, int limit = 240)
			{
				text = (text ?? "").Replace("\r\n", "\n").Replace("\n", " / ");
				return "\"" + (text.Length > limit ? text.Substring(0, limit - 3) + "..." : text) + "\"";
			}

			static bool Shown(UIView v)
			{
				for (; v != null; v = v.Superview)
					if (v.Hidden || v.Alpha < 0.01f)
						return false;
				return true;
			}

			/// <summary>The [Outlet] views of a controller or cell: most derived class first, in declared order.</summary>
			static IEnumerable<KeyValuePair<string, UIView>> Outlets(object target)
			{
				for (var t = target.GetType(); t != null && t != typeof(NSObject); t = t.BaseType)
					foreach (var m in t.GetProperties(UIStoryboard.Members).Cast<MemberInfo>().Concat(t.GetFields(UIStoryboard.Members)))
						if (m.IsDefined(typeof(OutletAttribute)) && UIStoryboard.GetValue(m, target) is UIView view)
							yield return new KeyValuePair<string, UIView>(m.Name, view);
			}

			void Body(UIViewController top)
			{
				var outlets = Outlets(top).ToList();
				foreach (var o in outlets)
					_names.TryAdd(o.Value, o.Key);
				foreach (var o in outlets)
					View(o.Key, o.Value, 1);
				if (top.IsViewLoaded)
					View("View", top.View, 1);
				if (top.SearchDisplayController?.Active == true)
					View("SearchDisplayController.SearchResultsTableView", top.SearchDisplayController.SearchResultsTableView, 1);
			}

			/// <summary>Views added above the screen's controller: to its containers' views, and to the window.</summary>
			void Overlays(List<UIViewController> chain)
			{
				var top = chain.Last();
				for (int k = chain.Count - 2; k >= -1; k--)
				{
					var host = k < 0 ? UIApplication.SharedApplication.KeyWindow : chain[k].IsViewLoaded ? chain[k].View : null;
					var path = k < 0 ? "View.Window" : chain[k] == top.NavigationController ? "NavigationController.View"
						: string.Concat(Enumerable.Repeat("ParentViewController.", chain.Count - 1 - k)) + "View";
					var views = host?.Subviews ?? new UIView[0];
					for (int i = 0; i < views.Length; i++)
						if (!_controllerViews.Contains(views[i]) && !_printed.Contains(views[i]) && Shown(views[i]))
						{
							Line(0, "On top: " + views[i].GetType().Name);
							View(path + "/" + i, views[i], 1);
						}
				}
			}

			void View(string path, UIView v, int depth)
			{
				if (v == null || !Shown(v) || path != "View" && _controllerViews.Contains(v) || !_printed.Add(v))
					return;
				path = _names.GetValueOrDefault(v, path);
				var text = Describe(v, true);
				if (v is UITableView table)
					Table(path, table, depth);
				else if (text != null)
					Line(depth, path + ": " + text);
				else
					for (int i = 0; i < v.Subviews.Length; i++)
						View(path + "/" + i, v.Subviews[i], depth);
			}

			/// <summary>One line for a leaf view (a label, control, image…); null for a container (its subviews are shown instead).</summary>
			static string Describe(UIView v, bool images)
			{
				switch (v)
				{
					case UILabel label:
						return string.IsNullOrEmpty(label.Text) ? null : Quote(label.Text);
					case UIButton button:
						var title = button.CurrentTitle;
						if (string.IsNullOrEmpty(title))
							title = string.Join(" ", button.Subviews.SelectMany(s => Flatten(s, new HashSet<UIView>(), false)).Select(p => p.Trim('"')));
						var marks = string.IsNullOrEmpty(button.CurrentTitle) ? "" : string.Join(", ", button.Subviews.SelectMany(s => Flatten(s, new HashSet<UIView>(), true)));
						return "button" + (title != "" ? " " + Quote(title) : button.ImageView.Image != null ? " (image)" : "")
							+ (button.Enabled ? "" : " (disabled)") + (button.Selected ? " (selected)" : "") + (marks == "" ? "" : " with " + marks);
					case UITextField field:
						var text = field.SecureTextEntry ? new string('*', (field.Text ?? "").Length) : field.Text ?? "";
						return "text field " + Quote(text) + (text == "" && field.Placeholder != null ? " placeholder " + Quote(field.Placeholder) : "") + (field.Enabled ? "" : " (disabled)");
					case UITextView textView:
						return "text view " + Quote(textView.Text);
					case UISearchBar bar:
						return "search bar " + Quote(bar.Text) + (string.IsNullOrEmpty(bar.Text) && bar.Placeholder != null ? " placeholder " + Quote(bar.Placeholder) : "")
							+ (bar.DisplayController?.Active == true ? ", /1: button " + Quote(bar.Subviews.OfType<UIButton>().First().CurrentTitle) : "");
					case UISegmentedControl segments:
						return "segments " + string.Join(" | ", Enumerable.Range(0, segments.NumberOfSegments)
							.Select(i => i == segments.SelectedSegment ? "[" + segments.TitleAt(i) + "]" : segments.TitleAt(i)));
					case UISwitch toggle:
						return "switch " + (toggle.On ? "on" : "off") + (toggle.Enabled ? "" : " (disabled)");
					case UIImageView image:
						return images && image.Image != null ? "image" : null;
					case UIActivityIndicatorView _:
						return "spinner";
					case UIPageControl pages:
						return pages.Pages > 1 ? "page " + (pages.CurrentPage + 1) + " of " + pages.Pages : null;
					default:
						return null;
				}
			}

			/// <summary>The texts of a view and its subviews (a cell's, a button's).</summary>
			static IEnumerable<string> Flatten(UIView v, HashSet<UIView> seen, bool images)
			{
				if (v == null || v.Hidden || v.Alpha < 0.01f || v is UITableView || !seen.Add(v))
					return Enumerable.Empty<string>();
				var text = Describe(v, images);
				if (!images && text != null && text.StartsWith("button") && !text.StartsWith("button \""))
					return Enumerable.Empty<string>(); // in a cell, buttons with no title
				return text != null ? new[] { text } : v.Subviews.SelectMany(s => Flatten(s, seen, images)).ToList();
			}

			void Table(string path, UITableView table, int depth)
			{
				try
				{
					View(path + ".TableHeaderView", table.TableHeaderView, depth);
					for (int s = 0; s < table.NumberOfSections(); s++)
					{
						var header = (table.HeaderText(s) ?? "").Trim();
						var rows = Enumerable.Range(0, table.NumberOfRowsInSection(s)).Where(r => table.Source.GetHeightForRow(table, NSIndexPath.FromRowSection(r, s)) != 0).ToList();
						if (rows.Count > 0 || header != "")
							Line(depth, path + " section " + s + (header == "" ? "" : ": " + header));
						foreach (var r in rows)
							Line(depth + 1, path + "[" + s + "," + r + "]: " + Cell(table.CellAt(NSIndexPath.FromRowSection(r, s))));
					}
				}
				catch (Exception ex)
				{
					Line(depth, path + ": (the table failed: " + ex.GetType().Name + ": " + ex.Message + ")");
				}
			}

			static string Cell(UITableViewCell cell)
			{
				if (cell == null)
					return "(no cell)";
				var seen = new HashSet<UIView>();
				var parts = new[] { cell.TextLabel, cell.DetailTextLabel }.Concat(Outlets(cell).Select(o => o.Value).Where(v => v.Superview == null || Shown(v)))
					.Concat(new[] { cell }).SelectMany(v => Flatten(v, seen, false)).ToList();
				return parts.Count == 0 ? "(blank)" : string.Join(" | ", parts);
			}

			void Alert()
			{
				var alerts = UIApplication.SharedApplication.Alerts;
				UIAlertBase top;
				int count;
				lock (alerts)
				{
					top = alerts.LastOrDefault();
					count = alerts.Count;
				}
				if (!(top is IAlert alert))
					return;
				Line(0, (top is UIActionSheet ? "Action sheet" : "Alert") + (string.IsNullOrEmpty(alert.Title) ? "" : ": " + Quote(alert.Title))
					+ (count > 1 ? " (" + (count - 1) + " more below)" : ""));
				if (!string.IsNullOrEmpty(alert.Message))
					Line(1, Quote(alert.Message, 2000));
				for (int i = 0; i < alert.TextFields.Length; i++)
					Line(1, "text field " + i + ": " + Quote(alert.TextFields[i].Text));
				for (int i = 0; i < alert.ButtonTitles.Length; i++)
					Line(1, i + ": " + alert.ButtonTitles[i]);
			}

			/// <summary>URLs opened and feed dialogs shown since the last screen.</summary>
			void Seen()
			{
				var urls = UIApplication.SharedApplication.OpenedUrls;
				lock (urls)
				{
					urls.Skip(_urlsShown).ToList().ForEach(url => Line(0, "Opened URL: " + url));
					_urlsShown = _final ? urls.Count : _urlsShown;
				}
				lock (FBWebDialogs.Feeds)
				{
					foreach (var feed in FBWebDialogs.Feeds.Skip(_feedsShown))
						Line(0, "Facebook feed dialog: " + string.Join(", ", feed.Items.Select(p => p.Key + "=" + p.Value)));
					_feedsShown = _final ? FBWebDialogs.Feeds.Count : _feedsShown;
				}
			}
		}
	}
}
