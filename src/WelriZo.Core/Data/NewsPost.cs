/*
 * Holds one news item as read from JSON, with property names that differ from its keys: Text comes
 * from "body", PhotoUrl from "picture" and Date from "created_at".
 */
using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace WelriZo.Core.Data
{
	[DataContract]
	public class NewsPost
	{
		public NewsPost ()
		{}

        #region Properties

        #region Title

        private string title;

        /// <summary>
        /// Title, Author and Website are plain strings and stay null when their keys are missing.
        /// </summary>
        [DataMember(Name = "title")]
        public string Title

        {
            get { return title; }
            set { title = value; }
        }

        #endregion

        #region Text

        private string text;

        [DataMember(Name = "body")]
        public string Text

        {
            get { return text; }
            set { text = value; }
        }

        #endregion

        #region Author

        private string author;

        [DataMember(Name = "author")]
        public string Author

        {
            get { return author; }
            set { author = value; }
        }

        #endregion

        #region Website

        private string website;

        [DataMember(Name = "website")]
        public string Website

        {
            get { return website; }
            set { website = value; }
        }

        #endregion

        #region Photo URL

        private string photoUrl;

        [DataMember(Name = "picture")]
        public string PhotoUrl

        {
            get { return photoUrl; }
            set { photoUrl = value; }
        }

        #endregion

        #region Date

        private DateTime date;

        /// <summary>
        /// Date is a non-nullable DateTime, so a post whose JSON has no "created_at" keeps
        /// default(DateTime), the year-one minimum, instead of null.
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
