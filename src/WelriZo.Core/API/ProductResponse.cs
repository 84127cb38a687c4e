/*
 * Wraps a single Product under the "product" key of a serialized API response.
 */
using WelriZo.Core.Data;
using System.Runtime.Serialization;

namespace WelriZo.Core.API
{
	[ DataContract ]
	public class ProductResponse : Response
	{
		[ DataMember( Name = "product" ) ]
		public Product Product { get; set; }
	}
}
