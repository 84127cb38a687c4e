/*
 * Plain activity record, not a data contract; the nullable ids and rating stay null when an
 * activity does not refer to that item.
 */
using System;

namespace WelriZo.Core.Data
{
    public class UserActivity
    {
        public ActivityType Type { get; set; }
        public string Name { get; set; }
        public int? CategoryId { get; set; }
        public int? ProductId { get; set; }
        public int? BrandId { get; set; }
        public int? Rating { get; set; }
        public string Review { get; set; }
        public string PhotoUrl { get; set; }
        public DateTime Date { get; set; }
    }
}
