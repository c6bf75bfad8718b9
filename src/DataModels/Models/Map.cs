/*
 * Stored map entry that carries only a title, kept in table map.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DRARERIA.DataModels.Models
{
    [Table("map")]
    public class Map : BaseModelProperties
    {
        public Map()
        {
        }

        public string Title { get; set; }
    }
}
