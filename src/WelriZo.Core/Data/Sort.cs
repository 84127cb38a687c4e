/*
 * Three orderings a search can request; Alphabetical is Search's default.
 */
namespace WelriZo.Core.Data
{
	public enum Sort
	{
		Alphabetical,
		Quality,
		Rating
	}
}
