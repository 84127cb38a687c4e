/*
 * Models a user as exchanged with the API, plus values used only on the client. Only members
 * marked DataMember are serialized. Session, Password, Confirm and the two photo byte arrays have
 * no DataMember, so the DataContract serializer skips them. Location, HasSubscription and
 * SubscriptionType are computed from the serialized members.
 */
using System;
using System.Runtime.Serialization;

namespace WelriZo.Core.Data
{
	[DataContract]
	public class User
	{
		[DataMember (Name = "id")]
		public int Id { get; set; }

		[DataMember (Name = "name")]
		public string Name { get; set; }

		[DataMember (Name = "email")]
		public string Email { get; set; }

		[DataMember (Name = "city")]
		public string City { get; set; }

		[DataMember (Name = "state")]
		public string State { get; set; }

		[DataMember (Name = "facebook_id")]
		public string FacebookId { get; set; }

		[DataMember (Name = "avatar_url")]
		public string ThumbnailUrl { get; set; }

		[DataMember (Name = "cover_photo_url")]
		public string CoverPhotoUrl { get; set; }

		[DataMember (Name = "bio")]
		public string Bio { get; set; }

		[DataMember (Name = "private")]
		public bool Private { get; set; }

		[DataMember (Name = "badges")]
		public Badges Badges { get; set; }

		[DataMember (Name = "subscription")]
		public Subscription Subscription { get; set; }

		public string Session { get; set; }

		public string Password { get; set; }

		public string Confirm { get; set; }

		public byte[] ProfilePhoto { get; set; }

		public byte[] CoverPhoto { get; set; }

		/// <summary>
		/// Joins city and state with ", " when both are set: City "Austin" and State "TX" give
		/// "Austin, TX". With no city it returns State as is, which may itself be null or empty.
		/// </summary>
		public string Location {
			get {
				if (string.IsNullOrEmpty (City))
					return State;
				if (string.IsNullOrEmpty (State))
					return City;
				return City + ", " + State;
			}
		}

		public bool HasSubscription {
			// ExpirationDate is compared with DateTime.UtcNow. No subscription, or an expiration
			// at or before now, gives false.
			get { return Subscription != null && Subscription.ExpirationDate > DateTime.UtcNow; }
		}

		public string SubscriptionType {
			get { return Subscription == null ? null : Subscription.Id; }
		}
	}
}
