/*
 * Names three startup paths: introduction, login, or session validation.
 */
namespace WelriZo.Core.ViewModels
{
	public enum StartupBehavior
	{
		Introduction,
		Login,
		ValidateSession
	}
}
