/*
 * Holds one product review as read from JSON. It records who wrote it, as both a user id and an
 * embedded User, along with a whole-number rating, the text from the "comment" key and the
 * creation time.
 */
using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace WelriZo.Core.Data
{
	/// <summary>
	/// The contract name "comments" matches the key under which Product stores its Review array.
	/// </summary>
	[DataContract(Name = "comments")]
	public class Review
	{
		public Review ()
		{}

        #region Properties

        #region ID

        private int id;

        [DataMember(Name = "id")]
        public int Id

        {
            get { return id; }
            set { id = value; }
        }

        #endregion

        #region Product ID

        private int productId;

        /// <summary>
        /// No DataMember, so ProductId is never read from JSON and stays 0 unless code sets it.
        /// </summary>
        public int ProductId

        {
            get { return productId; }
            set { productId = value; }
        }

        #endregion

        #region User ID

        private int userId;

        [DataMember(Name = "user_id")]
        public int UserId

        {
            get { return userId; }
            set { userId = value; }
        }

        #endregion

        #region Rating

        private int rating;

        [DataMember(Name = "rating")]
        public int Rating

        {
            get { return rating; }
            set { rating = value; }
        }

        #endregion

        #region Text

        private string text;

        [DataMember(Name = "comment")]
        public string Text

        {
            get { return text; }
            set { text = value; }
        }

        #endregion

        #region User

        private User user;

        [DataMember(Name = "user")]
        public User User

        {
            get { return user; }
            set { user = value; }
        }

        #endregion

        #region Date

        private DateTime date;

        /// <summary>
        /// A missing "created_at" leaves default(DateTime) rather than null.
        /// </summary>
        [DataMember(Name = "created_at")]
        public DateTime Date

        {
            get { return date; }
            set { date = value; }
        }

        #endregion

        #endregion
    }
}
