/*
 * Common key columns for every stored model: an auto-increment Id, where 0 means the row is not
 * yet inserted, and a GUID string.
 */
using SQLite;
using System;

namespace DRARERIA.DataModels.Models
{
    public class BaseModelProperties
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        internal string _gUID { get; set; }
        public string GUID {
            
            get
            {
                return _gUID;
            }
            set
            {
                // Assigning null or empty stores a newly generated GUID, but a GUID that is never
                // assigned stays null.
                if (string.IsNullOrEmpty(value))
                    _gUID = Guid.NewGuid().ToString();
                else
                    _gUID = value;

            }
        
        }
    }
}
