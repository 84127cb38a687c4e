// Stand-in for MonoTouch.UIKit (iOS UIKit), part 5: table views, cells, sources, table view controllers, search display controllers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	/// <summary>
	/// A table view asks its Source for sections, rows, headers and cells. Every row counts as visible: CellAt(path)
	/// gives the cell produced for it (asking Source.GetCell the first time); ReloadData/ReloadRows forget cells.
	/// Produced cells are subviews of the table, so a cell's Superview is its table (as in iOS 6).
	/// DequeueReusableCell makes a new cell from the prototype registered under the identifier (the storyboard's), else null.
	/// </summary>
	public class UITableView : UIScrollView
	{
		readonly Dictionary<NSIndexPath, UITableViewCell> _cells = new Dictionary<NSIndexPath, UITableViewCell>();
		UITableViewSource _source;
		UIView _header, _footer, _background;

		public UITableView() { }
		public UITableView(RectangleF frame) : base(frame) { }
		public UITableView(RectangleF frame, UITableViewStyle style) : base(frame) { Style = style; }
		public UITableView(IntPtr handle) : base(handle) { }

		/// <summary>Prototype cells by reuse identifier (the storyboard loader registers them): each call makes a new cell.</summary>
		internal readonly Dictionary<string, Func<UITableViewCell>> Prototypes = new Dictionary<string, Func<UITableViewCell>>();

		public UITableViewStyle Style { get; private set; }
		public UITableViewCellSeparatorStyle SeparatorStyle { get; set; } = UITableViewCellSeparatorStyle.SingleLine;
		public UIEdgeInsets SeparatorInset { get; set; }

		public UITableViewSource Source
		{
			get { return _source; }
			set { _source = value; ReloadData(); }
		}

		public UIView TableHeaderView { get { return _header; } set { _header = Replace(_header, value); } }
		public UIView TableFooterView { get { return _footer; } set { _footer = Replace(_footer, value); } }
		public UIView BackgroundView { get { return _background; } set { _background = Replace(_background, value); } }

		UIView Replace(UIView old, UIView view)
		{
			if (old != null && old != view) old.RemoveFromSuperview();
			if (view != null) AddSubview(view);
			return view;
		}

		/// <summary>
		/// Each call builds a fresh cell from the registered prototype, and no cell is ever queued
		/// for reuse, unlike UIKit, which hands back a cell already queued under the identifier
		/// when it has one.
		/// </summary>
		public UITableViewCell DequeueReusableCell(string identifier)
		{
			Func<UITableViewCell> prototype;
			return identifier != null && Prototypes.TryGetValue(identifier, out prototype) ? prototype() : null;
		}

		public UITableViewCell DequeueReusableCell(NSString identifier) { return DequeueReusableCell((string)identifier); }

		public int NumberOfSections() { return _source == null ? 0 : _source.NumberOfSections(this); }
		public int NumberOfRowsInSection(int section) { return _source == null ? 0 : _source.RowsInSection(this, section); }

		/// <summary>The cell of the row: the one produced before, else Source.GetCell's (kept until reloaded).</summary>
		public UITableViewCell CellAt(NSIndexPath indexPath)
		{
			UITableViewCell cell;
			if (_cells.TryGetValue(indexPath, out cell))
				return cell;
			cell = _source == null ? null : _source.GetCell(this, indexPath);
			if (cell != null)
			{
				_cells[indexPath] = cell;
				if (cell.Superview != this)
					AddSubview(cell);
			}
			return cell;
		}

		public NSIndexPath IndexPathForCell(UITableViewCell cell) { return _cells.Where(c => c.Value == cell).Select(c => c.Key).FirstOrDefault(); }

		public void ReloadData()
		{
			foreach (var cell in _cells.Values.ToArray())
				cell.RemoveFromSuperview();
			_cells.Clear();
		}

		public void ReloadRows(NSIndexPath[] atIndexPaths, UITableViewRowAnimation withRowAnimation)
		{
			foreach (var path in atIndexPaths ?? new NSIndexPath[0])
			{
				UITableViewCell cell;
				if (_cells.TryGetValue(path, out cell) && _cells.Remove(path) && !_cells.ContainsValue(cell))
					cell.RemoveFromSuperview();
			}
		}

		public void DeselectRow(NSIndexPath indexPath, bool animated)
		{
			UITableViewCell cell;
			if (indexPath != null && _cells.TryGetValue(indexPath, out cell))
				cell.Selected = false;
		}

		/// <summary>
		/// The body is empty, so ContentOffset stays as it was and Scrolled does not fire, unlike
		/// UIKit, which scrolls the table to bring the row to the given position.
		/// </summary>
		public void ScrollToRow(NSIndexPath indexPath, UITableViewScrollPosition atScrollPosition, bool animated) { }

		/// <summary>The header text of a section: Source.TitleForHeader, else the text of the label Source.GetViewForHeader gives.</summary>
		internal string HeaderText(int section)
		{
			if (_source == null)
				return null;
			var label = _source.GetViewForHeader(this, section) as UILabel;
			return _source.TitleForHeader(this, section) ?? (label == null ? null : label.Text);
		}

		/// <summary>The user selects a row: it is selected, then Source.RowSelected.</summary>
		internal void SimulateSelect(int section, int row)
		{
			var path = NSIndexPath.FromRowSection(row, section);
			var cell = CellAt(path);
			if (cell != null)
				cell.Selected = true;
			if (_source != null)
				_source.RowSelected(this, path);
		}
	}

	public class UITableViewCell : UIView
	{
		readonly UIView _contentView = new UIView();
		readonly UILabel _textLabel = new UILabel();
		readonly UILabel _detailTextLabel = new UILabel();
		readonly UIImageView _imageView = new UIImageView();
		UIView _background, _selectedBackground, _accessory;

		public UITableViewCell() : this(UITableViewCellStyle.Default, (string)null) { }
		public UITableViewCell(RectangleF frame) : base(frame) { Setup(); }
		public UITableViewCell(IntPtr handle) : base(handle) { Setup(); }
		public UITableViewCell(UITableViewCellStyle style, NSString reuseIdentifier) : this(style, (string)reuseIdentifier) { }

		public UITableViewCell(UITableViewCellStyle style, string reuseIdentifier)
		{
			Style = style;
			ReuseIdentifier = reuseIdentifier == null ? null : new NSString(reuseIdentifier);
			Setup();
		}

		void Setup()
		{
			AddSubview(_contentView);
			_contentView.AddSubview(_imageView);
			_contentView.AddSubview(_textLabel);
			_contentView.AddSubview(_detailTextLabel);
		}

		internal UITableViewCellStyle Style { get; set; }
		public NSString ReuseIdentifier { get; internal set; }
		public UIView ContentView { get { return _contentView; } }
		public UILabel TextLabel { get { return _textLabel; } }
		/// <summary>Always there (iOS has none for the Default style).</summary>
		public UILabel DetailTextLabel { get { return _detailTextLabel; } }
		public UIImageView ImageView { get { return _imageView; } }
		public bool Selected { get; set; }
		public bool Highlighted { get; set; }

		public UIView BackgroundView { get { return _background; } set { _background = Replace(_background, value, 0); } }
		public UIView SelectedBackgroundView { get { return _selectedBackground; } set { _selectedBackground = value; } }
		public UIView AccessoryView { get { return _accessory; } set { _accessory = Replace(_accessory, value, -1); } }

		UIView Replace(UIView old, UIView view, int index)
		{
			if (old != null && old != view) old.RemoveFromSuperview();
			if (view != null) InsertSubview(view, index < 0 ? Subviews.Length : index);
			return view;
		}
	}

	public class UITableViewSource : NSObject
	{
		public virtual int NumberOfSections(UITableView tableView) { return 1; }
		public virtual int RowsInSection(UITableView tableview, int section) { return 0; }
		public virtual UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath) { return null; }
		public virtual string TitleForHeader(UITableView tableView, int section) { return null; }
		public virtual UIView GetViewForHeader(UITableView tableView, int section) { return null; }
		public virtual float GetHeightForHeader(UITableView tableView, int section) { return 22; }
		public virtual float GetHeightForFooter(UITableView tableView, int section) { return 0; }
		public virtual float GetHeightForRow(UITableView tableView, NSIndexPath indexPath) { return 44; }
		public virtual void RowSelected(UITableView tableView, NSIndexPath indexPath) { }
	}

	public class UITableViewController : UIViewController
	{
		public UITableViewController() : this(UITableViewStyle.Plain) { }
		public UITableViewController(UITableViewStyle withStyle) { TableView = new UITableView(UIScreen.MainScreen.Bounds, withStyle); }
		public UITableViewController(IntPtr handle) : base(handle) { TableView = new UITableView(UIScreen.MainScreen.Bounds); }

		public UITableView TableView { get; set; }

		public override void LoadView() { View = TableView; }
	}

	public class UISearchDisplayDelegate : NSObject
	{
		public virtual void WillBeginSearch(UISearchDisplayController controller) { }
		public virtual void WillEndSearch(UISearchDisplayController controller) { }
		public virtual void DidEndSearch(UISearchDisplayController controller) { }
		public virtual bool ShouldReloadForSearchString(UISearchDisplayController controller, string forSearchString) { return true; }
	}

	/// <summary>
	/// Joins a search bar to a controller (which then sees it in SearchDisplayController). Typing into its bar
	/// (SimulateTyping) activates it, asks the delegate ShouldReloadForSearchString and reloads its results table if told to.
	/// </summary>
	public class UISearchDisplayController : NSObject
	{
		bool _active;

		public UISearchDisplayController(UISearchBar searchBar, UIViewController viewController)
		{
			SearchBar = searchBar;
			SearchResultsTableView = new UITableView(UIScreen.MainScreen.Bounds);
			searchBar.DisplayController = this;
			if (viewController != null)
				viewController.SearchDisplayController = this;
		}

		public UISearchBar SearchBar { get; private set; }
		public UITableView SearchResultsTableView { get; private set; }
		public UISearchDisplayDelegate Delegate { get; set; }

		public UITableViewSource SearchResultsSource
		{
			get { return SearchResultsTableView.Source; }
			set { SearchResultsTableView.Source = value; }
		}

		public bool Active
		{
			get { return _active; }
			set
			{
				if (_active == value)
					return;
				var d = Delegate;
				if (value)
				{
					if (d != null) d.WillBeginSearch(this);
					_active = true;
					return;
				}
				if (d != null) d.WillEndSearch(this);
				_active = false;
				SearchBar.TextField.ResignFirstResponder();
				if (d != null) d.DidEndSearch(this);
			}
		}

		/// <summary>The user types <paramref name="text"/> into the bar.</summary>
		internal void SimulateTyping(string text)
		{
			Active = true;
			SearchBar.TextField.BecomeFirstResponder();
			SearchBar.Text = text;
			SearchBar.TextField.Text = text;
			var d = Delegate;
			if (d == null || d.ShouldReloadForSearchString(this, text))
				SearchResultsTableView.ReloadData();
		}
	}
}
