/*
 * Carries the success flag and message that API replies share, and SubscriptionResponse adds a
 * subscription payload on top; the DataMember names give the JSON key read and written for each
 * property.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace WelriZo.Core.API
{
    [DataContract]
    public class Response
    {
        #region Properties

        #region Success

        private bool success;

        /// <summary>
        /// Virtual so that derived response types can override how the flag is read or stored.
        /// </summary>
        [DataMember(Name = "success")]
        public virtual bool Success

        {
            get { return success; }
            set { success = value; }
        }

        #endregion

        #region Message

        private string message;

        [DataMember(Name = "message")]
        public virtual string Message

        {
            get { return message; }
            set { message = value; }
        }

        #endregion

        #endregion
    }

    [DataContract]
    public class SubscriptionResponse : Response
    {
        public SubscriptionResponse()
        {
        }

        #region Properties

        #region Subscription

        private Data.Subscription subscription;

        /// <summary>
        /// Read from the "subscription" key and left null when the reply has none.
        /// </summary>
        [DataMember(Name = "subscription")]
        public Data.Subscription Subscription

        {
            get { return subscription; }
            set { subscription = value; }
        }

        #endregion

        #endregion
    }
}
