/*
 * Maps one row of the emailbuttonsetting table: a caption, an address, a subject, a body and
 * last-saved text, with ButtonSettingId linking it to a ButtonSetting row.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DRARERIA.DataModels.Models
{
    [Table("emailbuttonsetting")]
    public class EmailButtonSetting : BaseModelProperties
    {
        public EmailButtonSetting()
        {
        }

        public string ButtonCaption { get; set; }
        public string EmailAddress { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string LastSaved { get; set; }

        [ForeignKey(typeof(ButtonSetting))]
        public int ButtonSettingId { get; set; }
    }
}
