/*
 * Schedule event stored in table scheduleevent, with start and end times, short and detailed
 * descriptions, and a flag that enables its calendar-event creation button.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace DRARERIA.DataModels.Models
{
    [Table("scheduleevent")]
    public class Schedule: BaseModelProperties
    {
        public Schedule()
        {
        }

        public DateTime DateTimeStart { get; set; }
        public DateTime DateTimeEnd { get; set; }
        public string ShortDescription { get; set; }
        public string DetailedDescription { get; set; }
        public bool CalendarEventCreationButtonEnabled { get; set; }

    }
}
