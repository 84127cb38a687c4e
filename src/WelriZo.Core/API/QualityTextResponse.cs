/*
 * Binds the response's "quality_ratings" member to QualityText items, exposed as QualityText.
 */
using WelriZo.Core.Data;
using System.Runtime.Serialization;

namespace WelriZo.Core.API
{
	[ DataContract ]
	public class QualityTextResponse : Response
	{
		[ DataMember( Name = "quality_ratings" ) ]
		public QualityText[] QualityText { get; set; }
	}
}
