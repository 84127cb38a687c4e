/*
 * Holds a login reply with an "errors" list, an authentication token and the user, and derives
 * Success and Message from the errors.
 */
using System.Linq;
using System.Runtime.Serialization;
using WelriZo.Core.Data;

namespace WelriZo.Core.API
{
	[ DataContract ]
	public class LoginResponse : Response
	{
		/// <summary>
		/// Success ignores assigned values and is true only when no errors arrived.
		/// </summary>
		public override bool Success { get { return ( Errors == null || Errors.Length == 0 ); } set {} }
		/// <summary>
		/// Assigning a message replaces every error with that single one.
		/// </summary>
		public override string Message { get { return Errors == null ? null : Errors.FirstOrDefault(); } set { Errors = new[] { value }; } }

		[ DataMember( Name = "errors" ) ]
		public string[] Errors { get; set; }

		[ DataMember( Name = "authentication_token" ) ]
		public string AuthToken { get; set; }

		[ DataMember( Name = "user" ) ]
		public User User { get; set; }
	}
}
