/*
 * Describes one product as read from JSON. It carries its brand both as flat id and name fields
 * and as a nested Brand object, its category as an id and title, and its reviews as an array under
 * "comments". Nothing here keeps the flat brand fields and the nested Brand in step, so each
 * reflects only what the JSON supplied.
 */
using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace WelriZo.Core.Data
{
    [DataContract]
    public class Product
    {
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

        #region Name

        private string name;

        [DataMember(Name = "name")]
        public string Name

        {
            get { return name; }
            set { name = value; }
        }

        #endregion

        #region BrandID

        private int brandId;

        [DataMember(Name = "brand_id")]
        public int BrandId

        {
            get { return brandId; }
            set { brandId = value; }
        }

        #endregion

        #region Brand Name

        private string brandName;

        [DataMember(Name = "brand_name")]
        public string BrandName

        {
            get { return brandName; }
            set { brandName = value; }
        }

        #endregion

        #region Brand

        private Brand brand;

        [DataMember(Name = "brand")]
        public Brand Brand

        {
            get { return brand; }
            set { brand = value; }
        }

        #endregion

        #region Category ID

        private int categoryId;

        [DataMember(Name = "category_id")]
        public int CategoryId

        {
            get { return categoryId; }
            set { categoryId = value; }
        }

        #endregion

        #region Category Name

        private string categoryName;

        /// <summary>
        /// Takes the category's name from "category_title", in line with Category, which also maps
        /// its Name from a title key.
        /// </summary>
        [DataMember(Name = "category_title")]
        public string CategoryName

        {
            get { return categoryName; }
            set { categoryName = value; }
        }

        #endregion

        #region Quality

        /// <summary>
        /// Nullable, so a product with no quality, or a null "quality" value, reads back as null
        /// instead of the enum's default member.
        /// </summary>
        private Quality? quality;

        [DataMember(Name = "quality")]
        public Quality? Quality

        {
            get { return quality; }
            set { quality = value; }
        }

        #endregion

        #region Rating

        private float rating;

        /// <summary>
        /// A float, unlike the whole-number rating on each Review, so it can hold a fractional
        /// score; no code in this class computes it from Reviews.
        /// </summary>
        [DataMember(Name = "rating")]
        public float Rating

        {
            get { return rating; }
            set { rating = value; }
        }

        #endregion

        #region Photo URL

        private string photoUrl;

        [DataMember(Name = "image")]
        public string PhotoUrl

        {
            get { return photoUrl; }
            set { photoUrl = value; }
        }

        #endregion

        #region Available

        /// <summary>
        /// With no access modifier this field is private, like the others.
        /// </summary>
        bool available;

        [DataMember(Name = "available")]
        public bool Available

        {
            get { return available; }
            set { available = value; }
        }

        #endregion

        #region Approved

        bool approved;

        [DataMember(Name = "approved")]
        public bool Approved

        {
            get { return approved; }
            set { approved = value; }
        }

        #endregion

        #region Reviews

        private Review[] reviews;

        /// <summary>
        /// Filled from the "comments" key; stays null, not an empty array, when that key is absent.
        /// </summary>
        [DataMember(Name = "comments")]
        public Review[] Reviews

        {
            get { return reviews; }
            set { reviews = value; }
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

        #region DateCreated

        private DateTime dateCreated;

        /// <summary>
        /// Non-nullable, so a missing "created_at" leaves default(DateTime).
        /// </summary>
        [DataMember(Name = "created_at")]
        public DateTime DateCreated

        {
            get { return dateCreated; }
            set { dateCreated = value; }
        }

        #endregion

        #endregion
    }
}
