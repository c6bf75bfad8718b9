/*
 * Call button entry holding a caption, a phone number and last-saved text, stored as a child of
 * ButtonSetting through ButtonSettingId.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DRARERIA.DataModels.Models
{
    [Table("callbuttonsetting")]
    public class CallButtonSetting : BaseModelProperties
    {
        public CallButtonSetting()
        {
        }

        public string ButtonCaption { get; set; }
        public string PhoneNumber { get; set; }
        public string LastSaved { get; set; }

        [ForeignKey(typeof(ButtonSetting))]
        public int ButtonSettingId { get; set; }
        
    }
}
