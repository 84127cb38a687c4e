/*
 * Maps a product category from JSON, taking its display name from the "title" key and an integer
 * sort value from "sort".
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace WelriZo.Core.Data
{
	[DataContract]
	public class Category
	{
		public Category ()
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

        #region Name

        private string name;

        [DataMember(Name = "title")]
        public string Name

        {
            get { return name; }
            set { name = value; }
        }

        #endregion

        #region Sort

        private int sort;

        [DataMember(Name = "sort")]
        public int Sort

        {
            get { return sort; }
            set { sort = value; }
        }

        #endregion

        #region Photo

        private byte[] photo;

        /// <summary>
        /// Has no DataMember while the class is a DataContract, so the photo bytes are neither read
        /// from nor written to JSON and must be set in code.
        /// </summary>
        public byte[] Photo

        {
            get { return photo; }
            set { photo = value; }
        }

        #endregion

        #endregion
    }
}
