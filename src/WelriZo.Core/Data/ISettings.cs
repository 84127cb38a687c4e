/*
 * Exposes an open counter, the current user, four tutorial flags, and Save.
 */
namespace WelriZo.Core.Data
{
	public interface ISettings
	{
		int TimesOpened { get; set; }

		User User { get; set; }

		bool Tutorial1 { get; set; }

		bool Tutorial2 { get; set; }

		bool Tutorial3 { get; set; }

		bool Tutorial4 { get; set; }

		void Save ();
	}
}
