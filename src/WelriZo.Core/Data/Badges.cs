/*
 * Holds four values that DataContract serialization maps to the lowercase names products,
 * locations, reviews and pro.
 */
using System.Runtime.Serialization;

namespace WelriZo.Core.Data
{
	[DataContract]
	public class Badges
	{
		[DataMember (Name="products")]
		public int Products { get; set; }

		[DataMember (Name="locations")]
		public int Locations { get; set; }

		[DataMember (Name="reviews")]
		public int Reviews { get; set; }

		[DataMember (Name="pro")]
		public bool Pro { get; set; }

	}
}
