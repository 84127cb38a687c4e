/*
 * Wraps one User under the "user" key of a serialized API response.
 */
using WelriZo.Core.Data;
using System.Runtime.Serialization;

namespace WelriZo.Core.API
{
	[ DataContract ]
	public class UserResponse : Response
	{
		[ DataMember( Name = "user" ) ]
		public User User { get; set; }
	}
}
