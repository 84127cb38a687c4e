/*
 * Wraps search results under the "results" key of a serialized API response.
 */
using WelriZo.Core.Data;
using System.Runtime.Serialization;

namespace WelriZo.Core.API
{
	[ DataContract ]
	public class SearchResponse : Response
	{
		[ DataMember( Name = "results" ) ]
		public SearchResult Results { get; set; }
	}
}
