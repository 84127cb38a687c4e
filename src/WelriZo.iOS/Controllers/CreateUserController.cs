/*
 * Builds the create-account form as a grouped table of text-field rows: email and name, then
 * password and confirm, then a create-account row. Each row's edits are copied into a
 * UserViewModel resolved from ServiceContainer. Cells are reused through Recycle, which clears the
 * handlers that GetCell then attaches fresh. The controller adds a footer while the keyboard is
 * shown so the lower rows can scroll above it, and it shows a spinner and locks the table while
 * the view model is busy. CityStateCell and AboutCell are further cell types that set themselves
 * up in AwakeFromNib.
 */
using System;
using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using WelriZo.Core;
using WelriZo.Core.ViewModels;

namespace WelriZo.iOS
{
    [Register ("CreateUserController")]
    public class CreateUserController : BaseController
    {
        /// <summary>
        /// Kept so ViewWillDisappear can reach the text field that most recently began editing.
        /// </summary>
        TableSource _tableSource;

        /// <summary>
        /// Resolved from the container at construction and reset in ViewDidLoad; the table source
        /// resolves its own reference in the same way.
        /// </summary>
        readonly UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel>();
        /// <summary>
        /// A clear spacer whose height is set to the keyboard height and used as the table footer
        /// while the keyboard is visible.
        /// </summary>
        UIView _keyboardFooter;

        [Outlet]
        UIActivityIndicatorView _spinner { get; set; }

        [Outlet]
        UITableView _table { get; set; }

        public CreateUserController(IntPtr handle) : base(handle, typeof(UserViewModel), true)
        {}

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // Resets the view model before any cell is built, so the form starts empty rather than
            // showing values from an earlier visit.
            _userViewModel.Clear();
            
            View.BackgroundColor = Theme.BackgroundGray;
            
            // The source is also stored in a field because ViewWillDisappear later reads its
            // FirstResponder.
            _table.Source = _tableSource = new TableSource(this);
            _table.BackgroundView = new UIView { BackgroundColor = Theme.BackgroundGray };
            _keyboardFooter = new UIView { BackgroundColor = UIColor.Clear };

            // On iOS 7 the table is inset 10 points on each side, e.g. a 320-wide frame becomes X
            // 10, width 300.
            if (Helpers.IsiOS7)
            {
                var frame = _table.Frame;
                frame.X = 10;
                frame.Width -= 20;
                _table.Frame = frame;
            }
        }

        public override void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);

            // Resigning the last field that began editing dismisses its keyboard when the screen
            // goes away; FirstResponder is null until some field has started editing.
            if (_tableSource.FirstResponder != null)
                _tableSource.FirstResponder.ResignFirstResponder();
        }

        /// <summary>
        /// Adds a footer as tall as the keyboard so the table can scroll its bottom rows into view;
        /// on hide, the footer is removed and the table scrolls back to the top with animation.
        /// </summary>
        protected override void OnKeyboardChanged(bool visible, float height)
        {
            if (visible)
            {
                _keyboardFooter.Frame = new RectangleF(0, 0, View.Frame.Width, height);
                _table.TableFooterView = _keyboardFooter;
            }
            else
            {
                _table.TableFooterView = null;
                _table.SetContentOffset(PointF.Empty, true);
            }
        }

        protected override void OnIsBusyChanged(object sender, EventArgs e)
        {
            // Both values come from one negation: while busy the spinner shows and touches on the
            // table are blocked; when idle the spinner hides and the table responds again.
            _spinner.Hidden = _table.UserInteractionEnabled = !_userViewModel.IsBusy;
        }

        void ReleaseDesignerOutlets()
        {
            if (_spinner != null)
            {
                _spinner.Dispose();
                _spinner = null;
            }

            if (_table != null)
            {
                _table.Dispose();
                _table = null;
            }
        }

        /// <summary>
        /// Supplies three sections of 2, 2 and 1 rows, all 44 points tall, and wires each text
        /// field to the view model and to the next field's keyboard.
        /// </summary>
        class TableSource : UITableViewSource
        {
            const string CellName = "CreateUserTextFieldCell";
            const string CreateAccountCellName = "CreateAccountCell";

            readonly UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel>();
            /// <summary>
            /// Set only when the matching row is built, so they stay null until the table has
            /// created those rows; the ShouldReturn handlers check for null before moving focus.
            /// </summary>
            UITextField _name, _password, _confirm;
            readonly UIViewController _controller;

            public UITextField FirstResponder { get; private set; }

            public TableSource(UIViewController controller)
            {
                _controller = controller;
            }

            public override float GetHeightForRow(UITableView tableView, NSIndexPath indexPath)
            {
                return 44;
            }

            public override int NumberOfSections(UITableView tableView)
            {
                return 3;
            }

            public override float GetHeightForFooter(UITableView tableView, int section)
            {
                // The last section gets a 1-point footer and the two field sections a 7-point gap.
                return section == 2 ? 1 : 7;
            }

            public override int RowsInSection(UITableView tableView, int section)
            {
                switch (section)
                {
                    case 0:
                        return 2;
                    case 1:
                        return 2;
                    case 2:
                        return 1;
                    default:
                        return 0;
                }
            }

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                switch (indexPath.Section)
                {
                    case 0:
                        // Both field sections dequeue the same reusable cell type, so Recycle must
                        // run first to drop handlers and width settings left over from whichever
                        // row the cell showed before.
                        var cell = tableView.DequeueReusableCell(CellName) as TextFieldCell;
                        cell.Recycle();

                        switch (indexPath.Row)
                        {
                            case 0:
                                cell.TextLabel.Text = "Email";
                                cell.TextField.SecureTextEntry = false;
                                cell.TextField.KeyboardType = UIKeyboardType.EmailAddress;
                                cell.TextField.AutocapitalizationType = UITextAutocapitalizationType.None;
                                cell.TextField.ReturnKeyType = UIReturnKeyType.Next;
                                // Top and bottom row images give each two-row section its grouped
                                // look.
                                cell.BackgroundImageView.Image = Theme.RowTop;

                                // event handlers
                                cell.EditingDidBegin += (sender, e) => FirstResponder = sender as UITextField;
                                // TextChanged fires on every edit, so the view model always holds
                                // the field's current text.
                                cell.TextChanged += (sender, e) => _userViewModel.Email = cell.TextField.Text;
                                // Return on Email moves focus to Name when that row exists;
                                // returning false keeps UIKit's default return handling from
                                // running.
                                cell.TextField.ShouldReturn = _ => {
                                    if (_name != null)
                                        _name.BecomeFirstResponder();
                                    return false;
                                };
                            break;
                            case 1:
                                cell.TextLabel.Text = "Name";
                                cell.TextField.SecureTextEntry = false;
                                cell.TextField.KeyboardType = UIKeyboardType.Default;
                                cell.TextField.AutocapitalizationType = UITextAutocapitalizationType.Words;
                                cell.TextField.ReturnKeyType = UIReturnKeyType.Next;
                                cell.BackgroundImageView.Image = Theme.RowBottom;

                                // event handlers
                                cell.EditingDidBegin += (sender, e) => FirstResponder = sender as UITextField;
                                cell.TextChanged += (sender, e) => _userViewModel.Name = cell.TextField.Text;
                                cell.TextField.ShouldReturn = _ => {
                                    if (_password != null)
                                        _password.BecomeFirstResponder();
                                    return false;
                                };

                                // Only the Name field is stored here; the Email field is not kept
                                // because no other field moves focus back to it.
                                _name = cell.TextField;
                            break;
                        }

                        return cell;
                    case 1:
                        var passwordCell = tableView.DequeueReusableCell(CellName) as TextFieldCell;
                        passwordCell.Recycle();

                        switch (indexPath.Row)
                        {
                            case 0:
                                // Narrower than the 0.67 default so the field leaves room for its
                                // label; with a 300-point cell the field is 180 points wide.
                                passwordCell.TextPercentage = 0.60f;
                                passwordCell.TextLabel.Text = "Password";
                                passwordCell.TextField.SecureTextEntry = true;
                                passwordCell.TextField.KeyboardType = UIKeyboardType.Default;
                                passwordCell.TextField.AutocapitalizationType = UITextAutocapitalizationType.None;
                                passwordCell.TextField.ReturnKeyType = UIReturnKeyType.Next;
                                passwordCell.BackgroundImageView.Image = Theme.RowTop;

                                // event handlers
                                passwordCell.EditingDidBegin += (sender, e) => FirstResponder = sender as UITextField;
                                passwordCell.TextChanged += (sender, e) => _userViewModel.Password = passwordCell.TextField.Text;
                                passwordCell.TextField.ShouldReturn = _ => {
                                    if (_confirm != null)
                                        _confirm.BecomeFirstResponder();
                                    return false;
                                };

                                // Stored so Name's return key can move focus here.
                                _password = passwordCell.TextField;
                                break;
                            case 1:
                                // Smallest width because "Confirm Password" is the longest label;
                                // a 300-point cell leaves a 127.5-point field.
                                passwordCell.TextPercentage = 0.425f;
                                passwordCell.TextLabel.Text = "Confirm Password";
                                passwordCell.TextField.SecureTextEntry = true;
                                passwordCell.TextField.KeyboardType = UIKeyboardType.Default;
                                passwordCell.TextField.AutocapitalizationType = UITextAutocapitalizationType.None;
                                passwordCell.TextField.ReturnKeyType = UIReturnKeyType.Done;
                                passwordCell.BackgroundImageView.Image = Theme.RowBottom;
                                
                                // event handlers
                                passwordCell.EditingDidBegin += (sender, e) => FirstResponder = sender as UITextField;
                                // No ShouldReturn is set for this row, so Recycle's ResignOnReturn
                                // stays in effect and the Done key dismisses the keyboard.
                                passwordCell.TextChanged += (sender, e) => _userViewModel.Confirm = passwordCell.TextField.Text;

                                _confirm = passwordCell.TextField;
                                break;
                        }

                        return passwordCell;
                    case 2:
                        var createCell = tableView.DequeueReusableCell(CreateAccountCellName) as CreateAccountCell;
                        // Hands the create-account cell the owning controller each time the row is
                        // shown.
                        createCell.Update(_controller);
                        return createCell;
                    default:
                        return null;
                }
            }
        }
    }

    /// <summary>
    /// A table cell whose accessory view is a right-aligned text field sized to a fraction of the
    /// cell's width, with its own TextChanged and EditingDidBegin events.
    /// </summary>
    [Register ("TextFieldCell")]
    public class TextFieldCell : UITableViewCell
    {
        /// <summary>
        /// Private backing delegates behind the public events, so Recycle can drop every subscriber
        /// at once by setting them to null.
        /// </summary>
        event EventHandler _textChanged, _editingDidBegin;
        NSObject _observer;

        public TextFieldCell(IntPtr handle) : base(handle)
        {
            // Default share of the cell width given to the text field; Recycle restores the same
            // value.
            TextPercentage = 0.67f;
        }

        public event EventHandler TextChanged
        {
            add { _textChanged += value; }
            remove { _textChanged -= value; }
        }

        public event EventHandler EditingDidBegin
        {
            add { _editingDidBegin += value; }
            remove { _editingDidBegin -= value; }
        }

        public float TextPercentage { get; set; }
        public UIImageView BackgroundImageView { get; private set; }
        public UITextField TextField { get; private set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The 15-point clear RightView, always shown, keeps the text from running up to the
            // cell's right edge.
            TextField = new UITextField
            {
                VerticalAlignment = UIControlContentVerticalAlignment.Center,
                Font = Theme.RegularMediumFont,
                RightView = new UIView(new RectangleF(0, 0, 15, 1)) {BackgroundColor = UIColor.Clear},
                RightViewMode = UITextFieldViewMode.Always
            };

            BackgroundImageView = new UIImageView();
            BackgroundView = BackgroundImageView;
            AccessoryView = TextField;

            TextLabel.BackgroundColor = UIColor.Clear;
            TextLabel.TextColor = Theme.DarkGray;
            TextLabel.Font = Theme.BoldMediumFont;

            // By default the return key only dismisses the keyboard; callers may replace this per
            // row, and Recycle puts it back.
            TextField.ShouldReturn = ResignOnReturn;

            // Scrolls the cell to the top of the table, only when its direct superview is a
            // UITableView, before passing the event on to subscribers.
            TextField.EditingDidBegin += (sender, e) => {
              var parent = Superview as UITableView;
              if (parent != null)
              {
                  var indexPath = parent.IndexPathForCell(this);
                  parent.ScrollToRow(indexPath, UITableViewScrollPosition.Top, true);
              }

              if (_editingDidBegin != null)
                  _editingDidBegin(sender, e);
            };

            // The observer token is kept so Dispose can release it; subscribers receive the text
            // field itself as sender.
            _observer = TextField.ObserveTextChanged(_ =>  {
                if (_textChanged != null)
                    _textChanged(TextField, EventArgs.Empty);
            });
        }

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();

            // Places the field flush against the right edge: with a 300-point cell and 0.67, the
            // field is 201 wide at X 99, as tall as the cell, starting at Y 0.
            var frame = Frame;
            frame.Width *= TextPercentage;
            frame.X = Frame.Width - frame.Width;
            frame.Y = 0;

            TextField.Frame = frame;
        }

        /// <summary>
        /// Must be called before reconfiguring a dequeued cell, or handlers from its earlier row
        /// would keep firing and write into the wrong view model property.
        /// </summary>
        public void Recycle()
        {
            TextPercentage = 0.67f;
            _editingDidBegin = null;
            _textChanged = null;
            TextField.ShouldReturn = ResignOnReturn;
        }

        /// <summary>
        /// Returns false after resigning so UIKit does nothing further with the return key.
        /// </summary>
        static bool ResignOnReturn(UITextField textField)
        {
            textField.ResignFirstResponder();
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            // The text-change observer is released along with the cell.
            base.Dispose(disposing);

            if (_observer != null)
            {
                _observer.Dispose();
                _observer = null;
            }
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    /// <summary>
    /// A nib-loaded cell with side-by-side city and state fields that write straight into the view
    /// model as the user types.
    /// </summary>
    [Register ("CityStateCell")]
    public class CityStateCell : UITableViewCell
    {
        event EventHandler _editingDidBegin;
        NSObject _cityObserver, _stateObserver;

        [Outlet]
        UITextField _city { get; set; }

        [Outlet]
        UILabel _cityLabel { get; set; }

        [Outlet]
        UITextField _state { get; set; }

        [Outlet]
        UILabel _stateLabel { get; set; }

        /// <summary>
        /// Resolved from the container when the cell is built; the text observers write City and
        /// State to it directly, without the cell's owner.
        /// </summary>
        readonly UserViewModel _userViewModel = ServiceContainer.Resolve<UserViewModel>();

        public CityStateCell(IntPtr handle) : base(handle)
        {
        }

        public event EventHandler EditingDidBegin
        {
            add { _editingDidBegin += value; }
            remove { _editingDidBegin -= value; }
        }

        public UITextField City { get { return _city; } }
        public UITextField State { get { return _state; } }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            _cityLabel.Font = _stateLabel.Font = Theme.BoldMediumFont;

            // Each observer copies the full field text on every change, so the view model mirrors
            // the fields exactly.
            _cityObserver = _city.ObserveTextChanged(_ => _userViewModel.City = _city.Text);
            _stateObserver = _state.ObserveTextChanged(_ => _userViewModel.State = _state.Text);
            // Both fields forward to one shared EditingDidBegin event, with the field that began
            // editing as sender.
            _city.EditingDidBegin += (sender, e) => { if (_editingDidBegin != null) _editingDidBegin(sender, e); };
            _state.EditingDidBegin += (sender, e) => { if (_editingDidBegin != null) _editingDidBegin(sender, e); };

            // Return in City moves focus to State; return in State dismisses the keyboard.
            _city.ShouldReturn = _ => {
                _state.BecomeFirstResponder();
                return false;
            };
            _state.ShouldReturn = _ => {
                _state.ResignFirstResponder();
                return false;
            };

            BackgroundView = new UIImageView { Image = Theme.RowTextInput };
        }

        /// <summary>
        /// Clears only the EditingDidBegin subscribers; the text observers set up in AwakeFromNib
        /// stay attached for the cell's life.
        /// </summary>
        public void Recycle()
        {
            _editingDidBegin = null;
        }

        protected override void Dispose(bool disposing)
        {
            // Both text observers are released with the cell, each at most once since the fields
            // are nulled after disposal.
            base.Dispose(disposing);

            if (_cityObserver != null)
            {
                _cityObserver.Dispose();
                _cityObserver = null;
            }

            if (_stateObserver != null)
            {
                _stateObserver.Dispose();
                _stateObserver = null;
            }
        }

        void ReleaseDesignerOutlets()
        {
            if (_cityLabel != null)
            {
                _cityLabel.Dispose();
                _cityLabel = null;
            }

            if (_city != null)
            {
                _city.Dispose();
                _city = null;
            }

            if (_stateLabel != null)
            {
                _stateLabel.Dispose();
                _stateLabel = null;
            }

            if (_state != null)
            {
                _state.Dispose();
                _state = null;
            }
        }
    }

    /// <summary>
    /// A nib-loaded informational cell that styles its text and gives one button a gray background
    /// and a handler that opens a fixed web page.
    /// </summary>
    [Register ("AboutCell")]
    public class AboutCell : UITableViewCell
    {
        /// <summary>
        /// Static so one delegate serves every cell; it hands the address to the system through
        /// UIApplication.OpenUrl.
        /// </summary>
        static readonly EventHandler _showDietaryPrinciples = (sender, e) => {
            var url = "http://www.dietfoundation.example/basics/dietary-guidelines";
            UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(url));
        };

        [Outlet]
        UILabel _aboutText { get; set; }

        [Outlet]
        UIButton _becomeMemberButton { get; set; }

        [Outlet]
        UIButton _dietaryPrinciplesButton { get; set; }

        public AboutCell(IntPtr handle) : base(handle)
        {}

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            _aboutText.Font = Theme.RegularMediumFont;
            _aboutText.TextColor = Theme.LightGray;

            _dietaryPrinciplesButton.SetBackgroundImage(Theme.GrayButton, UIControlState.Normal);
            // Subscribed once here when the cell is loaded from the nib, so the handler is
            // attached a single time.
            _dietaryPrinciplesButton.TouchUpInside += _showDietaryPrinciples;
        }

        /// <summary>
        /// Disposes each outlet that is still set and nulls it, so a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (_aboutText != null)
            {
                _aboutText.Dispose();
                _aboutText = null;
            }

            if (_dietaryPrinciplesButton != null)
            {
                _dietaryPrinciplesButton.Dispose();
                _dietaryPrinciplesButton = null;
            }

            if (_becomeMemberButton != null)
            {
                _becomeMemberButton.Dispose();
                _becomeMemberButton = null;
            }
        }
    }
}
