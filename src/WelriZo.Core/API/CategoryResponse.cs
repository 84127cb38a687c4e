/*
 * Binds the response's "categories" member to an array of Category objects.
 */
using System.Runtime.Serialization;
using WelriZo.Core.Data;

namespace WelriZo.Core.API
{
	[ DataContract ]
	public class CategoryResponse : Response
	{
		[ DataMember( Name = "categories" ) ]
		public Category[] Categories { get; set; }
	}
}
