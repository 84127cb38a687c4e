using System.Runtime.Serialization;
using WelriZo.Core.Data;

namespace WelriZo.Core.API
{
	/// <summary>
	/// Brands the response.
	/// </summary>
	[DataContract]
	public class BrandResponse : Response
	{
		/// <summary>
		/// Gets or sets the brand.
		/// </summary>
		/// <value>The brand.</value>
		[DataMember(Name = "brand")]
		public Brand Brand { get; set; }
	}
}
