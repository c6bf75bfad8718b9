/*
 * Defines the JSON response shapes returned by the sync endpoints, which the generic GET and POST
 * helpers in CRACMethods deserialize. Each GUIDSync type pairs full records to add with GUIDs to
 * remove. PerformScheduleRequest, for example, deletes the removed schedules and saves the added
 * ones locally. A key missing from the JSON leaves its list null.
 */
using System;
using System.Collections.Generic;

namespace DRARERIA.RestAPI
{
    public class CRACResponse
    {

        #region Test Objects
        /// <summary>
        /// Returned by TestingRequest. Json.NET reads a byte array property from a base64 string in
        /// the JSON.
        /// </summary>
        public class TestResponse
        {
            public Byte[] FileBytes { get; set; }
        }
        #endregion

        #region Map Objects
        public class MapResponse
        {
            public string GUID { get; set; }
            public string Title { get; set; }
            /// <summary>
            /// Carries the map file's content inline as bytes, sent as base64 in the JSON.
            /// </summary>
            public Byte[] FileBytes { get; set; }
        }

        public class MapGUIDSync
        {
            public List<MapResponse> MapsToAdd { get; set; }
            public List<string> MapsToRemove { get; set; }
        }
        #endregion

        #region Schedule Objects
        public class ScheduleResponse
        {
            public string GUID { get; set; }
            /// <summary>
            /// Each value is copied field by field into a new local Schedule, so these names and
            /// types must stay compatible with that record.
            /// </summary>
            public DateTime DateTimeStart { get; set; }
            public DateTime DateTimeEnd { get; set; }
            public string ShortDescription { get; set; }
            public string DetailedDescription { get; set; }
            public bool CalendarEventCreationButtonEnabled { get; set; }
        }

        public class ScheduleGUIDSync
        {
            /// <summary>
            /// Full records to store locally, each saved as a new Schedule during the sync.
            /// </summary>
            public List<ScheduleResponse> SchedulesToAdd { get; set; }
            public List<string> SchedulesToRemove { get; set; }
        }
        #endregion

        #region Hymn Objects
        public class HymnResponse
        {
            public string GUID { get; set; }
            public string Title { get; set; }
            public string Lyrics { get; set; }
        }

        public class HymnGUIDSync
        {
            public List<HymnResponse> HymnsToAdd { get; set; }
            public List<string> HymnsToRemove { get; set; }
        }
        #endregion

        #region EmailButtonSetting Objects
        public class EmailButtonSettingResponse
        {
            public string GUID { get; set; }
            public string ButtonCaption { get; set; }
            public string EmailAddress { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }
            /// <summary>
            /// Kept as a plain string, so no date parsing happens during deserialization.
            /// </summary>
            public string LastSaved { get; set; }
        }
        #endregion

        #region CallButtonSetting Objects
        public class CallButtonSettingResponse
        {
            public string GUID { get; set; }
            public string ButtonCaption { get; set; }
            public string PhoneNumber { get; set; }
            public string LastSaved { get; set; }
        }
        #endregion

        #region SurveyButtonSetting Objects
        public class SurveyButtonSettingResponse
        {
            public string GUID { get; set; }
            public string ButtonCaption { get; set; }
            public string SurveyURL { get; set; }
            public string LastSaved { get; set; }
        }
        #endregion

        #region GUIDSync Objects
        /// <summary>
        /// Answers ButtonSettingsRequest with separate add and remove lists for each of its three
        /// button kinds.
        /// </summary>
        public class ButtonSettingGUIDSync
        {
            public List<EmailButtonSettingResponse> EmailButtonSettingsToAdd { get; set; }
            public List<CallButtonSettingResponse> CallButtonSettingsToAdd { get; set; }
            public List<SurveyButtonSettingResponse> SurveyButtonSettingsToAdd { get; set; }
            public List<string> EmailButtonSettingsToRemove { get; set; }
            public List<string> CallButtonSettingsToRemove { get; set; }
            public List<string> SurveyButtonSettingsToRemove { get; set; }
        }
        #endregion
    }
}
