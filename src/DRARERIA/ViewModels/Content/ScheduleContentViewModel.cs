/*
 * Drives a three-level schedule screen: a list with one entry per day, the schedules of a chosen
 * day, and one schedule's details. The ShowMainDates, ShowTimesForDate and ShowDetails flags
 * switch between these levels. The first read of Schedules queues PerformScheduleRequest, which
 * fills the day list from the local store. Once per session it also posts the stored GUIDs to the
 * server, applies the returned removals and additions, and reloads. ShowTimes and ShowDetailss
 * each move down a level and push a closure onto the session navigation stack that restores the
 * day list. AddToCalendar copies a row of the chosen day into the device's first calendar.
 */
using DRARERIA.DataModels.Models;
using static DRARERIA.RestAPI.CRACRequest;
using static DRARERIA.RestAPI.CRACResponse;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Toast;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DRARERIA.ViewModels.Content
{
    public class ScheduleContentViewModel : ObservableObject
    {

        private bool _triggerOnShowDetails { get; set; }

        public bool TriggerOnShowDetails {
            get
            {
                return _triggerOnShowDetails;
            }
            set
            {
                _triggerOnShowDetails = value;
                RaisePropertyChangedEvent("TriggerOnShowDetails");
            }
        }

        private ObservableCollection<ScheduleResponseOverride> _schedules;
        public ObservableCollection<ScheduleResponseOverride> Schedules
        {
            get
            {
                // The first read, typically by a binding, creates an empty collection and queues
                // PerformScheduleRequest on the main thread. That call replaces the collection
                // through the setter, so later reads find a non-null value and never queue the
                // sync again.
                if (_schedules == null)
                {
                    _schedules = new ObservableCollection<ScheduleResponseOverride>();
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(PerformScheduleRequest);
                }
                return _schedules;
            }
            set
            {
                _schedules = value;
                RaisePropertyChangedEvent("Schedules");
            }
        }

        private ObservableCollection<ScheduleResponseOverride> _schedulesByDate;
        /// <summary>
        /// Holds the schedules of the day chosen in ShowTimes. loadSchedulesByDateViewFromDb
        /// replaces it on each call, and AddToCalendar looks up tapped rows here.
        /// </summary>
        public ObservableCollection<ScheduleResponseOverride> SchedulesByDate
        {
            get
            {
                if (_schedulesByDate == null)
                {
                    _schedulesByDate = new System.Collections.ObjectModel.ObservableCollection<ScheduleResponseOverride>();
                }
                return _schedulesByDate;
            }
            set
            {
                _schedulesByDate = value;
                RaisePropertyChangedEvent("SchedulesByDate");
            }
        }

        /// <summary>
        /// Every read builds a new DelegateCommand around AddToCalendar, whose parameter must be a
        /// row's GUID string.
        /// </summary>
        public ICommand CalenderTappedCommand // syntax for command
        {
            get
            {
                return new DelegateCommand(AddToCalendar);
            }
        }
        public async void AddToCalendar(object GUID) // syntax for command action/method
        {
            string guid = (string)GUID;
            // The GUID must belong to a row of SchedulesByDate, the list for the selected day;
            // First throws when no row matches.
            ScheduleResponseOverride selectedItem = SchedulesByDate.First(x => x.GUID == guid);

            IList<Calendar> calendars;
            try
            {
                // When calendar access is refused, the lookup throws UnauthorizedAccessException
                // and the method returns without adding an event.
                calendars = await CrossCalendars.Current.GetCalendarsAsync();
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }
            List<CalendarEventReminder> calReminders = new List<CalendarEventReminder>();
            // Events always go to the first calendar returned, and with no calendars the method
            // stops.
            var usingCalendar = calendars.FirstOrDefault();
            if (usingCalendar == null)
                return;



            // Fetches the calendar's events between the schedule's start and end so that a
            // duplicate can be detected by name.
            var foundEventsInTime = await CrossCalendars.Current.GetEventsAsync(usingCalendar,
                selectedItem.StartDateTime, selectedItem.EndDateTime);

            CalendarEvent foundEvent = null;
            foreach (var e in foundEventsInTime)
            {
                // A duplicate needs the same name within that time range. An event with the same
                // name at another time does not count, so a second copy would be added.
                if (e.Name == selectedItem.ShortDescription)
                {
                    foundEvent = e;
                    break;
                }
            }

            if (foundEvent != null)
            {
                CrossToastPopUp.Current.ShowToastMessage("Event already exists in calendar");
                return;
            }


            calReminders.Add(new CalendarEventReminder
            {
                Method = CalendarReminderMethod.Alert
            });

            var calEvent = new CalendarEvent
            {
                Name = selectedItem.ShortDescription,
                Start = selectedItem.StartDateTime,
                End = selectedItem.EndDateTime,
                Reminders = calReminders,
                Description = selectedItem.DetailedDescription,
            };

            await CrossCalendars.Current.AddOrUpdateEventAsync(usingCalendar, calEvent);
            CrossToastPopUp.Current.ShowToastMessage("Event added to calendar");
        }

        private string _currentDetails = "";
        /// <summary>
        /// True while the back action pushed by ShowDetailss is on the navigation stack. That
        /// action clears it again, so repeated detail taps push only one back action.
        /// </summary>
        private bool _alreadyAddedToNavigationStack = false;
        public string CurrentDetails
        {
            get {
                return _currentDetails;
            }
            set
            {
                this._currentDetails = value;
                RaisePropertyChangedEvent("CurrentDetails");
            }
        }

        public ICommand ShowDetailsCommand // syntax for command
        {
            get
            {
                return new DelegateCommand(ShowDetailss);
            }
        }

        public bool AlreadyAddedToNavigationStack
        {
            get
            {
                return _alreadyAddedToNavigationStack;
            }
            set
            {
                _alreadyAddedToNavigationStack = value;
                RaisePropertyChangedEvent("AlreadyAddedToNavigationStack");
            }
        }

        /// <summary>
        /// One row of the day list or the times list. Date and Time are display strings from
        /// DateTimesToViewString, while StartDateTime and EndDateTime keep the raw values that
        /// AddToCalendar writes into the calendar event.
        /// </summary>
        public class ScheduleResponseOverride
        {
            public string GUID { get; set; }
            public string Date { get; set; }
            public string Time { get; set; }
            public string ShortDescription { get; set; }
            public string DetailedDescription { get; set; }
            public bool CalendarEventCreationButtonEnabled { get; set; }
    
            public DateTime StartDateTime { get; set; }
    
            public DateTime EndDateTime { get; set; }
            public ScheduleResponseOverride()
            {
          
            }
        }
      
        public async void ShowDetailss(object aScheduleGUID)
        {
            Session.IsShowingActivityIndicator = true;
            // The details are read from the local store by GUID rather than from the displayed
            // rows.
            Schedule dbSchedule = Dal.Schedules.GetByGUID((string)aScheduleGUID);
            CurrentDetails = dbSchedule.DetailedDescription;

            ShowMainDates = false;
            ShowTimesForDate = true;
            ShowDetails = true;

            if (this.AlreadyAddedToNavigationStack == false)
            {
                // The back action returns straight to the day list by clearing both lower levels
                // and the guard flag. Here the second argument is 2, whereas ShowTimes passes 1.
                Session.AddToNavigationStack(() => {
                    CurrentDetails = "";
                    ShowMainDates = true;
                    ShowTimesForDate = false;
                    ShowDetails = false;
                    this.AlreadyAddedToNavigationStack = false;
                }, 2);
                this.AlreadyAddedToNavigationStack = true;
            }

            // Flipping the value rather than setting it true makes every call raise a change, even
            // when details are already shown, so a trigger bound to this property fires each time.
            this.TriggerOnShowDetails = !this.TriggerOnShowDetails;
            Session.IsShowingActivityIndicator = false;
        }

        public ICommand ShowTimesCommand // syntax for command
        {
            get
            {
                return new DelegateCommand(ShowTimes);
            }
        }
        public async void ShowTimes(object aScheduleGUID)
        {

            Session.IsShowingActivityIndicator = true;

            Schedule dbSchedule = Dal.Schedules.GetByGUID((string) aScheduleGUID);
            // Only the formatted start date is used, so a schedule running past midnight belongs
            // to its start day.
            DateTimesToViewString dt = new DateTimesToViewString(dbSchedule.DateTimeStart, dbSchedule.DateTimeEnd);

            DateSelected = dt.dateFormatted;
            Session.CurrentSubTitle = dt.dateFormatted;
            // Must run after DateSelected is set, because it keeps only schedules whose formatted
            // start date equals DateSelected.
            loadSchedulesByDateViewFromDb();
        
            ShowMainDates = false;
            ShowTimesForDate = true;

            // The back action clears the selected day and subtitle and shows the day list again.
            // SchedulesByDate keeps its rows until the next ShowTimes rebuilds it.
            Session.AddToNavigationStack(() => {
                DateSelected = "";
                Session.CurrentSubTitle = "";
                ShowMainDates = true;
                ShowTimesForDate = false;
            }, 1);
            Session.IsShowingActivityIndicator = false;
        }

        

        private bool _showMainDates = true;
        public bool ShowMainDates { 
            get {
                return _showMainDates;
            }
            set
            {
                _showMainDates = value;
                RaisePropertyChangedEvent("ShowMainDates");
            }
        }

        private bool _showTimesForDate; 
        public bool ShowTimesForDate {
            get
            {
                return _showTimesForDate;
            }
            set
            {
                _showTimesForDate = value;
                RaisePropertyChangedEvent("ShowTimesForDate");
            }
        }

        private bool _showDetails;
        public bool ShowDetails
        {
            get
            {
                return _showDetails;
            }
            set
            {
                _showDetails = value;
                RaisePropertyChangedEvent("ShowDetails");
            }
        }

        private string _dateSelected { get; set; }
        public string DateSelected
        {
            get
            {
                // A null or empty backing value reads as an empty string, so date comparisons
                // against DateSelected never see null.
                if (string.IsNullOrEmpty(_dateSelected))
                {
                    _dateSelected = "";
                }
                return _dateSelected;
            }
            set
            {
                _dateSelected = value;
                RaisePropertyChangedEvent("DateSelected");
            }
        }

        /// <summary>
        /// Inserts qItem just after the last element whose calendar day is earlier, comparing
        /// Date.Ticks so the time of day is ignored. For a list of days 1, 3 and 5, inserting day 4
        /// moves insertIndex to 1, then 2, and it stops growing at day 5, giving 1, 3, 4, 5. An
        /// item with the same day as an existing one goes before it.
        /// </summary>
        private void InsertSortedByDate(ref List<Schedule> aList, Schedule qItem)
        {
            int insertIndex = 0;

            for (int i = 0; i <= (aList.Count-1); i++) {
                  long qItemTimestamp = qItem.DateTimeStart.Date.Ticks;
               long aListTimestamp = aList[i].DateTimeStart.Date.Ticks;

                if (qItemTimestamp > aListTimestamp)
                {
                    insertIndex = (i + 1);
                }
            }

            aList.Insert(insertIndex, qItem);
        }

        /// <summary>
        /// Collapses schedules to one per calendar day, keeping the first met in input order, and
        /// returns them sorted ascending by day. Input days 5, 3, 5, 1 give three items for days 1,
        /// 3 and 5, where day 5 is the first of its two schedules. The duplicate check uses the
        /// formatted date string, which separates days exactly as the Date.Ticks compare does.
        /// </summary>
        public List<DataModels.Models.Schedule> CombineAndSortDates(List<DataModels.Models.Schedule> dbSchedules)
        {

            List<string> existingDates = new List<string>();
               List<DataModels.Models.Schedule> newSchedules = new List<DataModels.Models.Schedule>();

            // Loop over schedules and build a list of formatted schedules
            foreach (var item in dbSchedules)
            {

                // Get the new schedule
                DateTimesToViewString dt = new DateTimesToViewString(item.DateTimeStart, item.DateTimeEnd);

                // If the date does not already exist, then add it
                if (!existingDates.Contains(dt.dateFormatted))
                {
                    existingDates.Add(dt.dateFormatted);
                    InsertSortedByDate(ref newSchedules, item);
                }
            } // End foreach

            return newSchedules;
        }

        /// <summary>
        /// Rebuilds the day list from the local store and returns the collapsed, sorted list.
        /// Schedules gets a new collection through its setter, so bound views receive a change
        /// event. With no await inside, the method finishes before it returns its task.
        /// </summary>
        public async Task<List<DataModels.Models.Schedule>> loadSchedulesViewFromDb()
        {
            List<Schedule> dbSchedules = Dal.Schedules.GetAllWithChildren();
            dbSchedules = CombineAndSortDates(dbSchedules);

            this.Schedules = new ObservableCollection<ScheduleResponseOverride>();
            foreach (DataModels.Models.Schedule i in dbSchedules)
            {
                DateTimesToViewString dt = new DateTimesToViewString(i.DateTimeStart, i.DateTimeEnd);
                this.Schedules.Add(new ScheduleResponseOverride
                {
                    CalendarEventCreationButtonEnabled = i.CalendarEventCreationButtonEnabled,
                    Date = dt.dateFormatted,
                    Time = dt.timeFormatted,
                    ShortDescription = i.ShortDescription,
                    GUID = i.GUID,
                    DetailedDescription = i.DetailedDescription,
                    StartDateTime = i.DateTimeStart,
                    EndDateTime = i.DateTimeEnd
                });
            }
            return dbSchedules;
        }

        /// <summary>
        /// Builds display strings for a start and end pair using the current culture, where the
        /// slash becomes the culture's date separator and tt its AM/PM designator. Under an English
        /// culture, a start of 9:05 and end of 17:30 on the same day give timeFormatted "9:05AM -
        /// 5:30PM". On different days, the end date is placed before the end time.
        /// </summary>
        public class DateTimesToViewString
        {

            public string dateStartFormatted { get; set; }
            public string dateEndFormatted { get; set; }
            public string timeStartFormatted { get; set; }
            public string timeEndFormatted { get; set; }
            public string dateFormatted { get; set; }
            public string timeFormatted { get; set; }

            public DateTimesToViewString(DateTime start, DateTime end)
            {
                dateStartFormatted = start.ToString("MM/dd/yyyy");
                dateEndFormatted = end.ToString("MM/dd/yyyy");
                timeStartFormatted = start.ToString("h:mmtt");
                timeEndFormatted = end.ToString("h:mmtt");

                bool isTheSameDayDate = dateStartFormatted == dateEndFormatted;

                dateFormatted = dateStartFormatted;
                timeFormatted = timeStartFormatted + " - " + (isTheSameDayDate ? timeEndFormatted : dateEndFormatted + " " + timeEndFormatted);
            }
        }



        /// <summary>
        /// Rebuilds SchedulesByDate with every stored schedule whose formatted start date equals
        /// DateSelected, kept in store order rather than sorted. With DateSelected empty, the list
        /// ends up empty.
        /// </summary>
        public async void loadSchedulesByDateViewFromDb()
        {
            List<Schedule> dbSchedules = Dal.Schedules.GetAllWithChildren();

            SchedulesByDate = new System.Collections.ObjectModel.ObservableCollection<ScheduleResponseOverride>();
            foreach (Schedule i in dbSchedules)
            {
                // Format the dates for the user
                DateTimesToViewString newDate = new DateTimesToViewString(i.DateTimeStart, i.DateTimeEnd);

                // Skip over times that do not equal known date
                if (newDate.dateFormatted != DateSelected)
                {
                    continue;
                }

                // Add to current list being shown on the times page
                SchedulesByDate.Add(new ScheduleResponseOverride
                {
                    CalendarEventCreationButtonEnabled = i.CalendarEventCreationButtonEnabled,
                    Date = newDate.dateFormatted,
                    Time = newDate.timeFormatted,
                    ShortDescription = i.ShortDescription,
                    GUID = i.GUID,
                    DetailedDescription = i.DetailedDescription,
                    StartDateTime = i.DateTimeStart,
                    EndDateTime = i.DateTimeEnd
                });
            } // End foreach
        }

        /// <summary>
        /// The local list is shown first, so cached schedules appear before any network call. When
        /// Session.didSyncSchedules is already set, the server is not contacted again.
        /// </summary>
        public async void PerformScheduleRequest()
        {
            Session.IsShowingActivityIndicator = true;
            // load from db 
            await loadSchedulesViewFromDb();

            if (Session.didSyncSchedules)
            {
                Session.IsShowingActivityIndicator = false;
                return;
            }

            List<Schedule> dbSchedules = Dal.Schedules.GetAllWithChildren();
            SchedulesRequest dbSchedulesGUIDs = new SchedulesRequest();
            dbSchedulesGUIDs.GUIDs = dbSchedules.Select(d => d.GUID).ToList();
            var rxSchedules = await CRACMethods.SchedulesRequest(dbSchedulesGUIDs);
            // A null result is what the POST helper returns on an exception or a non-success
            // status. In that case local data stays unchanged and didSyncSchedules stays false, so
            // the next call retries the sync.
            if (rxSchedules != null)
            {
                foreach (var item in rxSchedules.SchedulesToRemove)
                {
                    // remove from the ddb
                    var dbSchedule = Dal.Schedules.GetByGUID(item);
                    // GUIDs listed for removal that are not stored locally are skipped.
                    if (dbSchedule != null)
                    {
                        Dal.Schedules.Delete(dbSchedule);
                    }

                } // End for

                foreach (ScheduleResponse item in rxSchedules.SchedulesToAdd)
                {
                    Console.WriteLine("Getting ready to save a schedule");
                    // Save schedule locally
                    Schedule schedule = new Schedule();
                    schedule.CalendarEventCreationButtonEnabled = item.CalendarEventCreationButtonEnabled;
                    schedule.DateTimeEnd = item.DateTimeEnd;
                    schedule.DateTimeStart = item.DateTimeStart;
                    schedule.GUID = item.GUID;
                    schedule.DetailedDescription = item.DetailedDescription;
                    schedule.ShortDescription = item.ShortDescription;

                    Console.WriteLine("about to save a schedule");
                    Dal.Schedules.SaveChanges(schedule);
                    Console.WriteLine("supposedly saved schedule");
                } // End of foreach

                Session.didSyncSchedules = true;
                // Load the schedules
                await loadSchedulesViewFromDb();
            }
            Session.IsShowingActivityIndicator = false;
        } // End of PerformScheduleRequest

        public ScheduleContentViewModel()
        {
            
        }
    }
}
