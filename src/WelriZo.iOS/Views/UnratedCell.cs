/*
 * Lets the signed-in user rate a product and write a review, keeping the rating and text in a
 * RateProductViewModel. Update binds the cell to a table and index path. It shows only the prompt
 * label until a positive rating exists, and the review editor after that. OnRatingChanged stores
 * star changes and reloads the row when the first positive rating arrives. The Post button calls
 * RateProduct, which runs the view model's Rate while the table is disabled and the spinner shows.
 * Update must run before any rating or posting, because SetLoading and the reloads use _tableView
 * and _indexPath.
 */
using System;
using WelriZo.Core;
using WelriZo.Core.ViewModels;
using WelriZo.Core.Data;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using System.CodeDom.Compiler;
using MonoTouch;
using System.Drawing;
using System.Threading.Tasks;

namespace WelriZo.iOS
{
    [Register ("UnratedCell")]
    public partial class UnratedCell : UITableViewCell
    {
        /// <summary>
        /// Rating and Review are read back on every Update, so what the user has entered is
        /// restored when the row is rebound.
        /// </summary>
        readonly RateProductViewModel _rateViewModel = ServiceContainer.Resolve<RateProductViewModel>();
        readonly LoginViewModel _loginViewModel = ServiceContainer.Resolve<LoginViewModel>();
        readonly ImageCache _cache = ServiceContainer.Resolve<ImageCache>();
        UITableView _tableView;
        NSIndexPath _indexPath;
        ProductController _controller;
        /// <summary>
        /// Set by Update just before it assigns the rating itself, so that OnRatingChanged ignores
        /// the next RatingChanged instead of treating it as a user tap.
        /// </summary>
        bool _skipEvent = false;

        public UnratedCell (IntPtr handle) : base (handle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib ();

            BackgroundView = new UIView{ BackgroundColor = Theme.BackgroundGray };
            _arrow.Image = Theme.CommentArrow;
            _bubble.Image = Theme.RowTextInput;

            _post.SetBackgroundImage (Theme.GrayButton, UIControlState.Normal);
            _post.SetTitleColor (UIColor.White, UIControlState.Normal);

            _ratingView.Rating = 0;

            _rateLabel.TextColor = Theme.DarkGray;
            _rateLabel.Font = Theme.RegularSmallFont;

            _ratingView.RatingChanged += OnRatingChanged;

            _photo.ClipsToBounds = true;
            // Half the width gives a circle when the frame is square; the frame as loaded from the
            // nib is used.
            _photo.Layer.CornerRadius = _photo.Frame.Width / 2f;

            // Every edit is copied into the view model, so a rebind or post sees the current text.
            _textView.ObserveTextChanged(_ => { _rateViewModel.Review = _textView.Text; }); 

            // Requires _loginViewModel.User to be non-null when the cell wakes.
            if (!string.IsNullOrEmpty (_loginViewModel.User.ThumbnailUrl)) {
                var image = _cache.LoadImage (_loginViewModel.User.ThumbnailUrl, i => {
                    _photo.Image = i;
                });
                if (image != null) {
                    _photo.Image = image;
                }
            }

            // Scrolling this row to the bottom of the visible area when editing starts; editing is
            // always allowed.
            _textView.ShouldBeginEditing = _ => {
                if (_tableView != null) {
                    _tableView.ScrollToRow(_indexPath, UITableViewScrollPosition.Bottom, true);
                }
                return true;
            };

            _post.TouchUpInside += async (sender, e) => {

                // With no review text, a prompt with a text field asks for one. Button 0 is Cancel
                // and does nothing; button 1 is Submit, which takes the typed text as the review
                // and rates.
                if (_textView.Text == string.Empty) {
                    var alert = new UIAlertView("Rate Food", "Please enter a review", null, "Cancel", "Submit");
                    alert.Clicked += async (alertSender, alerte) => {
                        if (alerte.ButtonIndex == 1) {
                            _rateViewModel.Review = alert.GetTextField(0).Text;
                            await RateProduct();
                            return;
                        }
                        else {                            
                            return;
                        }
                    };
                    alert.AlertViewStyle = UIAlertViewStyle.PlainTextInput;
                    alert.Show();
                }
                else {
                    await RateProduct();
                }
            };
        }

        /// <summary>
        /// SetLoading(false) runs first so the visibility rules below override its showing of
        /// _post; an unrated product keeps Post hidden.
        /// </summary>
        public void Update(ProductController controller, UITableView tableView, NSIndexPath indexPath)
        {
            _controller = controller;
            _tableView = tableView;
            _indexPath = indexPath;
            SetLoading (false);

            // A rating of 0 counts as unrated, the same as null.
            if (_rateViewModel.Rating.HasValue && _rateViewModel.Rating.Value > 0) {
                _rateLabel.Hidden = true;
                _frame.Hidden = _arrow.Hidden = _photo.Hidden = _textView.Hidden = _post.Hidden = _bubble.Hidden = false;
                _textView.Text = _rateViewModel.Review ?? string.Empty;
            }
            else {
                _rateLabel.Hidden = false;
                _frame.Hidden = _bubble.Hidden = _post.Hidden = _textView.Hidden = _arrow.Hidden = _photo.Hidden = true;
            }

            // Any stored value, including 0, is copied back to the stars.
            if (_rateViewModel.Rating.HasValue) {
                _skipEvent = true;
                _ratingView.Rating = _rateViewModel.Rating.Value;
            }
        }

        /// <summary>
        /// Loading disables the whole table, shows the spinner and hides Post; not loading does the
        /// reverse.
        /// </summary>
        void SetLoading(bool loading)
        {
            _tableView.UserInteractionEnabled = _indicator.Hidden = !loading;
            _post.Hidden = loading;
        }

        void OnRatingChanged (object sender, EventArgs e)
        {
            if (_skipEvent) {
                _skipEvent = false;
                return;
            }

            // This is computed before the new rating is stored. For example, null then a tap on 3
            // reloads the row so Update reveals the editor, while 3 then 4 does not reload.
            var isFirstTime = !(_rateViewModel.Rating.HasValue && _rateViewModel.Rating.Value > 0);
            _rateViewModel.Rating = _ratingView.Rating;
            if (isFirstTime && _tableView != null) {
                // first time, show rating/textbox
                _tableView.ReloadRows(new NSIndexPath[] { _indexPath }, UITableViewRowAnimation.Fade);
            }
        }

        /// <summary>
        /// On success the keyboard is dismissed and the table is reloaded; on failure the error is
        /// logged and its message is shown. The finally block re-enables the table either way.
        /// </summary>
        async Task RateProduct()
        {
            SetLoading (true);
            try {
                await _rateViewModel.Rate ();
                _textView.ResignFirstResponder ();
                _tableView.ReloadData ();
            } catch (Exception ex) {
                Logger.Log ("Error with Rate", ex);
                new UIAlertView ("Oops!", ex.Message, null, "Ok").Show ();
            } finally {
                SetLoading (false);
            }
        }
    }
}
