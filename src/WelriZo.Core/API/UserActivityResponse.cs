/*
 * Describes a user's activity feed as serialized by the API. The response holds a user, and that
 * user's activities are split into product, review and brand lists. All three lists use the same
 * Activity shape. CategoryId, Rating and RatableId are nullable, so an entry without them
 * deserializes with null instead of zero.
 */
using System;
using System.Runtime.Serialization;

namespace WelriZo.Core.API
{
	[ DataContract ]
	public class UserActivityResponse : Response
	{
		[ DataMember( Name = "user" ) ]
		public ActivityUser User { get; set; }
	}

	[ DataContract ]
	public class ActivityUser
	{
		[ DataMember( Name = "activities" ) ]
		public Activities Activities { get; set; }
	}

	[ DataContract ]
	public class Activities
	{
		[ DataMember( Name = "products" ) ]
		public Activity[] Products { get; set; }

		[ DataMember( Name = "reviews" ) ]
		public Activity[] Reviews { get; set; }

		[ DataMember( Name = "brands" ) ]
		public Activity[] Brands { get; set; }
	}

	[ DataContract ]
	public class Activity
	{
		[ DataMember( Name = "id" ) ]
		public int Id { get; set; }

		[ DataMember( Name = "name" ) ]
		public string Name { get; set; }

		[ DataMember( Name = "category_id" ) ]
		public int? CategoryId { get; set; }

		[ DataMember( Name = "rating" ) ]
		public int? Rating { get; set; }

		[ DataMember( Name = "review" ) ]
		public string Review { get; set; }

		[ DataMember( Name = "image" ) ]
		public string PhotoUrl { get; set; }

		/// <summary>
		/// Unlike the ids and the rating, "created_at" maps to a non-nullable DateTime.
		/// </summary>
		[ DataMember( Name = "created_at" ) ]
		public DateTime Date { get; set; }

		[ DataMember( Name = "ratable_type" ) ]
		public string RatableType { get; set; }

		[ DataMember( Name = "ratable_id" ) ]
		public int? RatableId { get; set; }
	}
}
