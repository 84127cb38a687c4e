/*
 * Facebook login returns a User asynchronously; Logout and Share are synchronous.
 */
using System.Threading.Tasks;

namespace WelriZo.Core.Data
{
	public interface IFacebookService
	{
		Task<User> Login ();

		void Logout ();

		void Share (string name, string url, string photoUrl, string description);
	}
}
