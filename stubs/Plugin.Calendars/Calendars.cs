// Stand-in for Plugin.Calendars: the phone's calendar, one calendar held in memory,
// that stores events and finds them by time range. Only what DRARERIA calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Calendars.Abstractions;

namespace Plugin.Calendars.Abstractions
{
    public class Calendar
    {
        public string Name { get; set; }
        internal List<CalendarEvent> Events { get; } = new List<CalendarEvent>();
    }

    public class CalendarEvent
    {
        public string Name { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Description { get; set; }
        public IList<CalendarEventReminder> Reminders { get; set; }
    }

    public enum CalendarReminderMethod { Default, Alert, Email, Sms }

    public class CalendarEventReminder
    {
        public CalendarReminderMethod Method { get; set; }
    }

    public interface ICalendars
    {
        Task<IList<Calendar>> GetCalendarsAsync();
        Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end);
        Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent);
    }
}

namespace Plugin.Calendars
{
    public static class CrossCalendars
    {
        public static ICalendars Current { get; set; } = new MemoryCalendars();

        class MemoryCalendars : ICalendars
        {
            readonly Calendar calendar = new Calendar { Name = "Calendar" };

            public Task<IList<Calendar>> GetCalendarsAsync()
            {
                return Task.FromResult<IList<Calendar>>(new List<Calendar> { calendar });
            }

            public Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end)
            {
                lock (calendar.Events)
                    return Task.FromResult<IList<CalendarEvent>>(calendar.Events.Where(e => e.Start <= end && e.End >= start).ToList());
            }

            public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
            {
                lock (calendar.Events)
                {
                    // An event counts as stored only if it is this same object; Plugin.Calendars
                    // instead matches events by their ExternalID, which it sets when adding, and
                    // updates the stored one.
                    if (!calendar.Events.Contains(calendarEvent))
                        calendar.Events.Add(calendarEvent);
                }
                return Task.CompletedTask;
            }
        }
    }
}
