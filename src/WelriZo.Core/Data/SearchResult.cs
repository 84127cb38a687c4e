/*
 * Data-contract shapes for a search response: arrays of categories, products, brands and users,
 * plus a companion object holding one integer per kind under the same JSON keys. HasResults folds
 * the four arrays into one flag.
 */
using System.Runtime.Serialization;

namespace WelriZo.Core.Data
{
    [DataContract]
    public class SearchResult
    {
        [DataMember(Name = "categories")]
        public Category[] Categories { get; set; }

        [DataMember(Name = "products")]
        public Product[] Products { get; set; }

        [DataMember(Name = "brands")]
        public Brand[] Brands { get; set; }

        [DataMember(Name = "users")]
        public User[] Users { get; set; }

        [DataMember(Name = "pages")]
        public SearchPages Pages { get; set; }

        /// <summary>
        /// Has no DataMember, so the serializer skips it. It is true when at least one array is
        /// non-null and non-empty: Products empty and Users of length 2 gives true. Pages is
        /// ignored.
        /// </summary>
        public bool HasResults { get { return (Categories != null && Categories.Length > 0) || (Products != null && Products.Length > 0) || (Brands != null && Brands.Length > 0) || (Users != null && Users.Length > 0); } }
    }

    [DataContract]
    public class SearchPages
    {
        [DataMember(Name = "brands")]
        public int Brands { get; set; }

        [DataMember(Name = "categories")]
        public int Categories { get; set; }

        [DataMember(Name = "products")]
        public int Products { get; set; }

        [DataMember(Name = "users")]
        public int Users { get; set; }
    }
}
