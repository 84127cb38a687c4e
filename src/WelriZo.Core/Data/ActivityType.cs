/*
 * Enumerates three kinds of user activity: adding products, adding brands, reviewing products.
 */
namespace WelriZo.Core.Data
{
	public enum ActivityType
	{
		AddProduct,
		AddBrand,
		ReviewProduct
	}
}
