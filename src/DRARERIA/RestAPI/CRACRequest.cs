/*
 * Holds the request bodies posted as JSON to the sync endpoints. Each one lists the GUIDs of
 * records the client already has, and ButtonSettingsRequest carries one such list per button kind.
 * Every constructor creates empty lists, so a request with nothing stored serializes as empty
 * arrays rather than null.
 */
using System.Collections.Generic;

namespace DRARERIA.RestAPI
{
    /// <summary>
    /// Acts only as an outer container: callers reach the nested types through using static or the
    /// CRACRequest prefix.
    /// </summary>
    public class CRACRequest
    {

        #region Map Objects

        public class MapsRequest
        {
            public MapsRequest()
            {
                GUIDs = new List<string>();
            }
            public List<string> GUIDs { get; set; }
        } 
        #endregion

        #region Hymn Objects
        public class HymnsRequest
        {
            public HymnsRequest()
            {
                GUIDs = new List<string>();
            }
            public List<string> GUIDs { get; set; }
        }
        #endregion

        #region Schedule Objects
        public class SchedulesRequest
        {
            public SchedulesRequest()
            {
                // PerformScheduleRequest in the schedule view model replaces this list with the
                // GUIDs of every locally stored schedule before posting it.
                GUIDs = new List<string>();
            }
            public List<string> GUIDs { get; set; }
        }
        #endregion


        #region EmailButtonSetting Objects
        public class EmailButtonSettingsRequest
        {
            public EmailButtonSettingsRequest()
            {
                GUIDs = new List<string>();
            }
            public List<string> GUIDs { get; set; }
        }
        #endregion


        #region CallButtonSetting Objects
        public class CallButtonSettingsRequest
        {
            public CallButtonSettingsRequest()
            {
                GUIDs = new List<string>();
            }
            public List<string> GUIDs { get; set; }
        }
        #endregion


        #region SurveyButtonSetting Objects
        public class SurveyButtonSettingsRequest
        {
            public SurveyButtonSettingsRequest()
            {
                GUIDs = new List<string>();
            }
            public List<string> GUIDs { get; set; }
        }
        #endregion


        #region ButtonSetting Objects
        public class ButtonSettingsRequest
        {
            public ButtonSettingsRequest()
            {

                // Three independent lists, one per button kind, all sent together in a single
                // request to the ButtonSettings endpoint.
                SurveyButtonSettingGUIDs = new List<string>();
                CallButtonSettingGUIDs = new List<string>();
                EmailButtonSettingGUIDs = new List<string>();
            }
            
            public List<string> SurveyButtonSettingGUIDs { get; set; }
            public List<string> CallButtonSettingGUIDs { get; set; }
            public List<string> EmailButtonSettingGUIDs { get; set; }

        } // End of ButtonSetting Objects
        #endregion
    }
}
