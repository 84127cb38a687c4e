/*
 * Pairs a Quality value, read from the "name" key, with a text string and the id of the category
 * it belongs to.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace WelriZo.Core.Data
{
	[DataContract]
	public class QualityText
	{
        #region Properties

        #region Quality

        private Quality quality;

        [DataMember(Name = "name")]
        public Quality Quality

        {
            get { return quality; }
            set { quality = value; }
        }

        #endregion

        #region Value

        private string value;

        [DataMember(Name = "value")]
        public string Value

        {
            get { return value; }
            // this.value names the field, since the setter's implicit parameter is also called
            // value.
            set { this.value = value; }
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

        #endregion
    }
}
