/*
 * Binds the response's "news_posts" member to NewsPost objects, exposed as News.
 */
using WelriZo.Core.Data;
using System.Runtime.Serialization;

namespace WelriZo.Core.API
{
	[ DataContract ]
	public class NewsResponse : Response
	{
		[ DataMember( Name = "news_posts" ) ]
		public NewsPost[] News { get; set; }
	}
}
