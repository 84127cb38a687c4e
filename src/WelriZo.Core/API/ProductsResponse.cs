/*
 * Binds the response's "products" member to an array of Product objects.
 */
using WelriZo.Core.Data;
using System.Runtime.Serialization;

namespace WelriZo.Core.API
{
	[ DataContract ]
	public class ProductsResponse : Response
	{
		[ DataMember( Name = "products" ) ]
		public Product[] Products { get; set; }
	}
}
