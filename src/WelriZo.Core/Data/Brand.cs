/*
 * Holds a brand's contact details, image and ordering channels as read from JSON, with four
 * booleans recording where it can be bought. Availability packs those booleans into one flags
 * value and unpacks it again, so setting either side updates the other. AvailabilityString turns
 * the same booleans into a short label for display. Both derived properties carry
 * IgnoreDataMember, so only the four booleans travel in JSON.
 */
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace WelriZo.Core.Data
{
    [DataContract]
    public class Brand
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

        #region Phone

        private string phone;

        [DataMember(Name = "phone")]
        public string Phone

        {
            get { return phone; }
            set { phone = value; }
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

        #region Store Website

        private string storeWebsite;

        /// <summary>
        /// StoreWebsite is filled from the "store_locator_url" key, not from a key named after the
        /// property.
        /// </summary>
        [DataMember(Name = "store_locator_url")]
        public string StoreWebsite

        {
            get { return storeWebsite; }
            set { storeWebsite = value; }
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

        #region Photo

        private byte[] photo;

        /// <summary>
        /// Raw image bytes under "image_data", kept apart from PhotoUrl, which holds the "image"
        /// key; nothing in this class links the two.
        /// </summary>
        [DataMember(Name = "image_data")]
        public byte[] Photo

        {
            get { return photo; }
            set { photo = value; }
        }

        #endregion

        #region IsStoreOrFarmersMarket

        private bool isStoreOrFarmersMarket;

        [DataMember(Name = "store_or_farmers_market")]
        public bool IsStoreOrFarmersMarket

        {
            get { return isStoreOrFarmersMarket; }
            set { isStoreOrFarmersMarket = value; }
        }

        #endregion

        #region IsAvailableOnline

        private bool isAvailableOnline;

        [DataMember(Name = "order_by_online")]
        public bool IsAvailableOnline

        {
            get { return isAvailableOnline; }
            set { isAvailableOnline = value; }
        }

        #endregion

        #region IsAvailableByPhone

        private bool isAvailableByPhone;

        [DataMember(Name = "order_by_phone")]
        public bool IsAvailableByPhone

        {
            get { return isAvailableByPhone; }
            set { isAvailableByPhone = value; }
        }

        #endregion

        #region IsAvailableByThirdParties

        private bool isAvailableByThirdParties;

        [DataMember(Name = "third_party_available")]
        public bool IsAvailableByThirdParties

        {
            get { return isAvailableByThirdParties; }
            set { isAvailableByThirdParties = value; }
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

        [IgnoreDataMember]
        public Availability Availability
        {
            // Starts from None and ORs in one flag per true boolean, so with phone and online set
            // the result is Phone | Online, and with none set it stays None.
            get
            {
                var availability = Availability.None;

                if (IsAvailableByPhone)
                    availability |= Availability.Phone;

                if (IsAvailableOnline)
                    availability |= Availability.Online;

                if (IsStoreOrFarmersMarket)
                    availability |= Availability.Stores;

                if (IsAvailableByThirdParties)
                    availability |= Availability.ThirdParty;

                return availability;
            }
            set
            {
                // Each boolean is set from its own bit, so all four are overwritten on every
                // assignment: assigning Phone | Stores sets phone and store ordering true and
                // clears online and third-party ordering.
                IsAvailableByPhone = (value & Availability.Phone) != 0;
                IsAvailableOnline = (value & Availability.Online) != 0;
                IsStoreOrFarmersMarket = (value & Availability.Stores) != 0;
                IsAvailableByThirdParties = (value & Availability.ThirdParty) != 0;
            }
        }

        [IgnoreDataMember]
        public string AvailabilityString
        {
            get
            {
                // With no channel set the label is "Not Available" rather than an empty string.
                if (Availability == Availability.None)
                    return "Not Available";

                // Parts are added in a fixed order, Stores then By Phone then Online, with a comma
                // only once something is already in the builder.
                var sb = new StringBuilder();

                if (IsStoreOrFarmersMarket)
                    sb.Append("Stores");

                if (IsAvailableByPhone)
                {
                    if (sb.Length > 0)
                        sb.Append(", ");

                    sb.Append("By Phone");
                }

                // Online and third-party ordering share one label, so with both set "Online" still
                // appears once; phone plus third party gives "By Phone, Online".
                if (IsAvailableOnline || IsAvailableByThirdParties)
                {
                    if (sb.Length > 0)
                        sb.Append(", ");

                    sb.Append("Online");
                }

                return sb.ToString();
            }
        }

        #endregion
    }
}
