/*
 * Data-contract subscription record; Id is read from the subscription_type key, and the purchase
 * and expiry times deserialize into DateTime values.
 */
using System;
using System.Runtime.Serialization;

namespace WelriZo.Core.Data
{
    [DataContract]
    public class Subscription
    {
        [DataMember(Name = "subscription_type")]
        public string Id { get; set; }

        [DataMember(Name = "purchased_at")]
        public DateTime PurchasedDate { get; set; }

        [DataMember(Name = "expires_at")]
        public DateTime ExpirationDate { get; set; }
    }
}
