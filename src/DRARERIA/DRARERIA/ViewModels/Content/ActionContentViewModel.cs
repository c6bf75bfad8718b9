/*
 * Binds the email, call and survey action buttons to settings stored in the local database and
 * keeps those settings in step with the server. Reading any of the string properties while its
 * field is still "" loads the stored settings through loadButtonSettingsViewFromDb, and the first
 * read of an empty EmailButtonCaption schedules PerformRequest on the main thread. PerformRequest
 * sends the GUIDs held locally, applies the server's add and remove lists under a single parent
 * ButtonSetting, and reloads the properties. The three commands play a tap animation on the tapped
 * Frame and then open a mailto, tel or survey URI with the loaded values.
 */
using DRARERIA.Animations;
using DRARERIA.DataModels.Models;
using static DRARERIA.RestAPI.CRACRequest;
using static DRARERIA.RestAPI.CRACResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;

namespace DRARERIA.ViewModels.Content
{
    public class ActionContentViewModel: ViewModels.ObservableObject
    {
        #region Properties

        /// <summary>
        /// This field and the string fields below it use "" to mean not loaded yet, so reading the
        /// matching property while it is "" triggers a database load of all button settings.
        /// </summary>
        string _emailBody = "";
        public string EmailBody
        {
            get
            {
                // loadButtonSettingsViewFromDb contains no await, so this un-awaited call runs to
                // completion before the return below and the field already holds the stored body.
                // If no email setting is stored, the field stays "" and every later read repeats
                // the load.
                if (_emailBody == "")
                {
                    _emailBody = "";
                    loadButtonSettingsViewFromDb();
                }
                return _emailBody;
            }
            set
            {
                _emailBody = value;
                RaisePropertyChangedEvent("EmailBody");
            }
        }

        string _emailSubject = "";
        public string EmailSubject
        {
            get {
                if (_emailSubject == "")
                {
                    _emailSubject = "";
                    loadButtonSettingsViewFromDb();
                }
                return _emailSubject;
            }
            set {
                _emailSubject = value;
                RaisePropertyChangedEvent("EmailSubject");
            }
        }

        string _emailAddress = "";
        public string EmailAddress
        {
            get {
                if (_emailAddress == "")
                {
                    _emailAddress = "";
                    loadButtonSettingsViewFromDb();
                }
                return _emailAddress;
            }
            set {
                _emailAddress = value;
                RaisePropertyChangedEvent("EmailAddress");
            }
        }

        string _phoneNumber = "";
        public string PhoneNumber
        {
            get {
                if (_phoneNumber == "")
                {
                    _phoneNumber = "";
                    loadButtonSettingsViewFromDb();
                }
                return _phoneNumber;
            }
            set {
                _phoneNumber = value;
                RaisePropertyChangedEvent("PhoneNumber");
            }
        }

        string _surveyURL = "";
        public string SurveyURL
        {
            get {
                if (_surveyURL == "")
                {
                    _surveyURL = "";
                    loadButtonSettingsViewFromDb();
                }
                return _surveyURL;
            }
            set {
                _surveyURL = value;
                RaisePropertyChangedEvent("SurveyURL");
            }
        }

        /// <summary>
        /// Set once and never cleared, so the server sync is scheduled at most once per instance of
        /// this view model, even if the request returns nothing.
        /// </summary>
        bool performedOrPerformingRequest = false;
        string _emailButtonCaption = "";
        public string EmailButtonCaption
        {
            get {
                // An empty caption only starts the sync while no request has been made; the setter
                // assigns the backing field directly, so setting "" here does not raise a change
                // event.
                if (_emailButtonCaption == "" && !performedOrPerformingRequest)
                {
                    _emailButtonCaption = "";
                    performedOrPerformingRequest = true;
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(PerformRequest);
                }
                return _emailButtonCaption;
            }
            set {
                _emailButtonCaption = value;
                RaisePropertyChangedEvent("EmailButtonCaption");
            }
        }

        /// <summary>
        /// Starts out null; the public getter below turns null into "" before returning it.
        /// </summary>
        string _callButtonCaption { get; set; }

        public string CallButtonCaption
        {
            get {
                // Null and "" are both normalised to "", so a binding never receives null even
                // before any setting is loaded.
                if (string.IsNullOrEmpty(_callButtonCaption))
                {
                    _callButtonCaption = ""; 
                }
                return _callButtonCaption;
            }
            set {
                _callButtonCaption = value;
                RaisePropertyChangedEvent("CallButtonCaption");
            }
        }

        string _surveyButtonCaption { get; set; }

        public string SurveyButtonCaption
        {
            get {
                if (string.IsNullOrEmpty(_surveyButtonCaption))
                {
                    _surveyButtonCaption = "";
                }
                return _surveyButtonCaption; 
            }
            set {
                _surveyButtonCaption = value;
                RaisePropertyChangedEvent("SurveyButtonCaption");
            }
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Copies the first email, call and survey child setting of each stored ButtonSetting into
        /// the bound properties and returns the rows so PerformRequest can collect their GUIDs.
        /// Each assignment goes through a setter, so each one raises a change event.
        /// </summary>
        public async Task<List<ButtonSetting>> loadButtonSettingsViewFromDb()
        {
            List<ButtonSetting> dbButtonSettings = Dal.ButtonSettings.GetAllWithChildren();

            // Only the email caption is cleared first; the call and survey values keep their
            // previous contents when the database holds no matching child setting.
            EmailButtonCaption = "";
            // Later rows overwrite earlier ones, so if two ButtonSetting rows both have email
            // settings, the values from the last row in the list are the ones shown.
            foreach (ButtonSetting d in dbButtonSettings)
            {
                if (d.EmailButtonSettings.Count > 0)
                {
                    EmailButtonSetting email = d.EmailButtonSettings.FirstOrDefault();
                    EmailButtonCaption = email.ButtonCaption;
                    EmailSubject = email.Subject;
                    EmailBody = email.Body;
                    EmailAddress = email.EmailAddress;
                }

                if (d.CallButtonSettings.Count > 0)
                {
                    CallButtonSetting call = d.CallButtonSettings.FirstOrDefault();
                    CallButtonCaption = call.ButtonCaption;
                    PhoneNumber = call.PhoneNumber;
                }

                if (d.SurveyButtonSettings.Count > 0)
                {
                    SurveyButtonSetting survey = d.SurveyButtonSettings.FirstOrDefault();
                    SurveyButtonCaption = survey.ButtonCaption;
                    SurveyURL = survey.SurveyURL;
                }
            }
            return dbButtonSettings;
        }

        /// <summary>
        /// Runs on the main thread through BeginInvokeOnMainThread. The activity indicator is
        /// turned off on every exit path: after the already-synced check and at the end, whether or
        /// not the server answered.
        /// </summary>
        public async void PerformRequest()
        {
            Session.IsShowingActivityIndicator = true;

            // Session.didSyncButtonSettings is set only after a successful sync, so other
            // instances created later in the same session skip the server call entirely.
            if (Session.didSyncButtonSettings)
            {
                Session.IsShowingActivityIndicator = false;
                return;
            }

            List<ButtonSetting> dbButtonSettings = await loadButtonSettingsViewFromDb();
            ButtonSettingsRequest dbButtonSettingsGUIDs = new ButtonSettingsRequest();
            // SelectMany with a result selector flattens the child lists of every ButtonSetting
            // row into one GUID list per button kind; for example, two rows with one call setting
            // each give a list of two call GUIDs.
            dbButtonSettingsGUIDs.CallButtonSettingGUIDs = dbButtonSettings.SelectMany(d => d.CallButtonSettings, (d, c) => c.GUID).ToList();
            dbButtonSettingsGUIDs.EmailButtonSettingGUIDs = dbButtonSettings.SelectMany(d => d.EmailButtonSettings, (d, c) => c.GUID).ToList();
            dbButtonSettingsGUIDs.SurveyButtonSettingGUIDs = dbButtonSettings.SelectMany(d => d.SurveyButtonSettings, (d, c) => c.GUID).ToList();
            ButtonSettingGUIDSync rxButtonSettings = await DRARERIA.CRACMethods.ButtonSettingsRequest(dbButtonSettingsGUIDs);

            // A null reply leaves the database untouched and didSyncButtonSettings false, so the
            // next PerformRequest tries the server again.
            if (rxButtonSettings != null)
            {
                // All changes are attached to the first stored ButtonSetting, or to a new one when
                // the table is empty, so the server's settings end up under a single parent row.
                ButtonSetting buttonSettings = Dal.ButtonSettings.GetAllWithChildren().FirstOrDefault();
                if (buttonSettings == null)
                    buttonSettings = new ButtonSetting();

                // A GUID that is not in the local database is ignored. For a known one, the child
                // is detached from the parent's list, deleted, and the parent is saved after each
                // removal.
                foreach (string cbr in rxButtonSettings.CallButtonSettingsToRemove)
                {
                    CallButtonSetting cbrr = Dal.CallButtonSettings.GetByGUID(cbr);
                    if (cbrr != null)
                    {
                        CallButtonSetting tempCBSI = buttonSettings.CallButtonSettings.Where(e => e.GUID == cbrr.GUID).FirstOrDefault();
                        if (tempCBSI != null)
                        { buttonSettings.CallButtonSettings.Remove(tempCBSI); }
                        Dal.CallButtonSettings.Delete(cbrr);
                        DRARERIA.Dal.ButtonSettings.SaveChanges(buttonSettings);
                    }
                }
                // Each new child is saved on its own before it is added to the parent's list, and
                // the parent is then saved once after the loop.
                foreach (CallButtonSettingResponse cba in rxButtonSettings.CallButtonSettingsToAdd)
                {
                    CallButtonSetting item = new CallButtonSetting();
                    item.GUID = cba.GUID;
                    item.ButtonCaption = cba.ButtonCaption;
                    item.PhoneNumber = cba.PhoneNumber;
                    DRARERIA.Dal.CallButtonSettings.SaveChanges(item);
                    buttonSettings.CallButtonSettings.Add(item);
                }
                DRARERIA.Dal.ButtonSettings.SaveChanges(buttonSettings);

                foreach (string ebr in rxButtonSettings.EmailButtonSettingsToRemove)
                {
                    EmailButtonSetting ebrr = Dal.EmailButtonSettings.GetByGUID(ebr);
                    if (ebrr != null)
                    {
                        EmailButtonSetting tempEBSI = buttonSettings.EmailButtonSettings.Where(e => e.GUID == ebrr.GUID).FirstOrDefault();
                        if (tempEBSI != null)
                        { buttonSettings.EmailButtonSettings.Remove(tempEBSI); }
                        Dal.EmailButtonSettings.Delete(ebrr);
                        DRARERIA.Dal.ButtonSettings.SaveChanges(buttonSettings);
                    }
                }
                foreach (EmailButtonSettingResponse eba in rxButtonSettings.EmailButtonSettingsToAdd)
                {
                    EmailButtonSetting item = new EmailButtonSetting();
                    item.GUID = eba.GUID;
                    item.ButtonCaption = eba.ButtonCaption;
                    item.Body = eba.Body;
                    item.EmailAddress = eba.EmailAddress;
                    item.Subject = eba.Subject;
                    DRARERIA.Dal.EmailButtonSettings.SaveChanges(item);
                    buttonSettings.EmailButtonSettings.Add(item);
                }
                DRARERIA.Dal.ButtonSettings.SaveChanges(buttonSettings);

                foreach (string sbr in rxButtonSettings.SurveyButtonSettingsToRemove)
                {
                    SurveyButtonSetting sbrr = Dal.SurveyButtonSettings.GetByGUID(sbr);
                    if (sbrr != null)
                    {
                        SurveyButtonSetting tempSBSI = buttonSettings.SurveyButtonSettings.Where(e => e.GUID == sbrr.GUID).FirstOrDefault();
                        if (tempSBSI != null)
                        { buttonSettings.SurveyButtonSettings.Remove(tempSBSI); }
                        Dal.SurveyButtonSettings.Delete(sbrr);
                        DRARERIA.Dal.ButtonSettings.SaveChanges(buttonSettings);
                    }
                }
                foreach (SurveyButtonSettingResponse sba in rxButtonSettings.SurveyButtonSettingsToAdd)
                {
                    SurveyButtonSetting item = new SurveyButtonSetting();
                    item.GUID = sba.GUID;
                    item.ButtonCaption = sba.ButtonCaption;
                    item.SurveyURL = sba.SurveyURL;
                    DRARERIA.Dal.SurveyButtonSettings.SaveChanges(item);
                    buttonSettings.SurveyButtonSettings.Add(item);
                }
                DRARERIA.Dal.ButtonSettings.SaveChanges(buttonSettings);

                // Marked as synced only after all three kinds have been applied. The reload then
                // pushes the new values into the bound properties.
                Session.didSyncButtonSettings = true;
                await loadButtonSettingsViewFromDb();
            }

            Session.IsShowingActivityIndicator = false;
        }

        /// <summary>
        /// Each read of the property creates a new DelegateCommand that wraps SendEmail.
        /// </summary>
        public System.Windows.Input.ICommand SendEmailCommand
        {
            get
            {
                return new DelegateCommand(SendEmail);
            }
        }

        public async void SendEmail(object eMailFrame)
        {
            Frame f = eMailFrame as Frame;
            FrameAnimations.AnimateActionButtonTapped(f);

            // Reading EmailAddress, EmailSubject and EmailBody can still trigger a database load
            // if they are empty. Subject and body are percent-encoded, so a subject "Hi there"
            // becomes "Hi%20there"; the address is inserted as it is stored.
            string sURI = "mailto:" + EmailAddress + "?subject=" + Uri.EscapeDataString(EmailSubject ?? "") + "&body=" + Uri.EscapeDataString(EmailBody ?? "");
            Uri uRI = new Uri(sURI);
            Xamarin.Forms.Device.OpenUri(uRI);
        }

        public System.Windows.Input.ICommand EmergencyCallCommand
        {
            get
            {
                return new DelegateCommand(EmergencyCall);
            }
        }

        public async void EmergencyCall(object emergencyCallFrame)
        {
            Frame f = emergencyCallFrame as Frame;
            FrameAnimations.AnimateActionButtonTapped(f);
            // Builds the dial URI from the loaded phone number, so a stored "112" gives "tel:112".
            Uri aURI = new Uri("tel:" + PhoneNumber);
            Xamarin.Forms.Device.OpenUri(aURI);
        }

        public System.Windows.Input.ICommand StartSurveyCommand
        {
            get
            {
                return new DelegateCommand(StartSurvey);
            }
        }

        public async void StartSurvey(object startSurveyFrame)
        {
            Frame f = startSurveyFrame as Frame;
            FrameAnimations.AnimateActionButtonTapped(f);

            // An empty or relative SurveyURL fails TryCreate, so nothing opens, although the tap
            // animation above has already played.
            if (Uri.TryCreate(SurveyURL, UriKind.Absolute, out Uri aURI))
                Xamarin.Forms.Device.OpenUri(aURI);
        }

        #endregion
    }
}
