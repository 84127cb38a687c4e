/*
 * Gives each purchase option an explicit number: SixMonths 0, OneYear 1.
 */
namespace WelriZo.Core.Data
{
	public enum InAppPurchase
	{
		SixMonths = 0,
		OneYear = 1
	}
}
