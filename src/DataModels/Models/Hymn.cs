/*
 * Stored hymn with a title and its lyrics text, kept in table hymn.
 */
using SQLite;

namespace DRARERIA.DataModels.Models
{
    [Table("hymn")]
    public class Hymn : BaseModelProperties
    {
        public Hymn()
        {
        }

        public string Title { get; set; }
        public string Lyrics { get; set; }

    }
}
