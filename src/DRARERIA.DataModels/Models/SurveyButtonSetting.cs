/*
 * Survey button entry holding a caption, a survey address and last-saved text, stored as a child
 * of ButtonSetting.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DRARERIA.DataModels.Models
{
    [Table("Surveybuttonsetting")]
    public class SurveyButtonSetting: BaseModelProperties
    {
        public SurveyButtonSetting()
        {
        }

        public string ButtonCaption { get; set; }
        public string SurveyURL { get; set; }
        public string LastSaved { get; set; }

        /// <summary>
        /// Holds the Id of the owning ButtonSetting row.
        /// </summary>
        [ForeignKey(typeof(ButtonSetting))]
        public int ButtonSettingId { get; set; }
    }
}
