/*
 * Parent settings row that owns lists of email, call and survey button settings, linked to it
 * through their ButtonSettingId foreign keys.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DRARERIA.DataModels.Models
{
    [Table("buttonsetting")]
    public class ButtonSetting: BaseModelProperties
    {
        /// <summary>
        /// Each list starts empty, so callers can add children before the first save without
        /// checking for null.
        /// </summary>
        public ButtonSetting()
        {
            EmailButtonSettings = new List<EmailButtonSetting>();
            CallButtonSettings = new List<CallButtonSetting>();
            SurveyButtonSettings = new List<SurveyButtonSetting>();
        }

        /// <summary>
        /// CascadeOperation.All makes the recursive reads and writes in BaseModelMethods include
        /// these children.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<EmailButtonSetting> EmailButtonSettings { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<CallButtonSetting> CallButtonSettings { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<SurveyButtonSetting> SurveyButtonSettings { get; set; }
    }
}
