/*
 * Binds the response's "brands" member to an array of Brand objects.
 */
using WelriZo.Core.Data;
using System.Runtime.Serialization;

namespace WelriZo.Core.API
{
	[ DataContract ]
	public class BrandsResponse : Response
	{
		[ DataMember( Name = "brands" ) ]
		public Brand[] Brands { get; set; }
	}
}
