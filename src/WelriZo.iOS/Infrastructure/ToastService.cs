/*
 * Shows a message as an alert with no title and a single Ok button.
 */
using MonoTouch.UIKit;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
    public class ToastService : IToastService
    {
        public void ShowToast(string message)
        {
            new UIAlertView(string.Empty, message, null, "Ok").Show();
        }
    }
}
