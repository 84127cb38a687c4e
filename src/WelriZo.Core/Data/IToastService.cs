/*
 * Declares one operation: show a message string as a toast.
 */
namespace WelriZo.Core.Data
{
	public interface IToastService
	{
		void ShowToast (string message);
	}
}
