/*
 * End-to-end tests that drive the app through the Phone helper. Most tests install fresh, serve
 * content from the sync server, start the app, then tap captions and check shown text, the Output
 * log, the database in DRARERIA.Dal, DRARERIA.Session or files under TestDevice.Documents. Serving
 * changed content and calling Start again without a new Install checks that a resync drops hymns,
 * maps and files that are no longer served. The calendar test swaps the shared
 * CrossCalendars.Current and puts it back in a finally block, so later tests still use the phone's
 * calendars.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DRARERIA.Host;
using DRARERIA.ViewModels;
using DRARERIA.ViewModels.Content;
using DRARERIA.Views;
using DRARERIA.Views.Content;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace DRARERIA.Tests
{
    public class SyncTests
    {
        /// <summary>
        /// The vigil starts on the day before Christmas and, ending after midnight, crosses into
        /// the Christmas date, which the schedule assertions depend on.
        /// </summary>
        static readonly DateTime ChristmasStart = new DateTime(2026, 12, 25, 10, 0, 0);
        static readonly DateTime VigilStart = new DateTime(2026, 12, 24, 22, 0, 0);

        /// <summary>
        /// The schedule shows dates in this form, for example 12/25/2026, so the tests find date
        /// rows by the "/2026" part.
        /// </summary>
        static string Day(DateTime date) => date.ToString("MM/dd/yyyy");

        [Fact]
        public void HymnsAreSyncedListedOpenedAndRemoved()
        {
            Phone.Install();
            Phone.Serve(Phone.Sample());
            var main = Phone.Start().MainPage;
            // Start returns before the hymn list is guaranteed to be filled, so the test waits
            // until both synced titles are shown.
            Phone.WaitFor(() => Phone.Shown(main).Contains("Amazing Grace") && Phone.Shown(main).Contains("Be Thou My Vision"));

            Phone.Tap(main, "Amazing Grace");
            Assert.Contains("How sweet the sound", Phone.Shown(main));
            Assert.DoesNotContain("Be Thou My Vision", Phone.Shown(main));
            Assert.Equal("Amazing Grace", DRARERIA.Session.CurrentSubTitle);
            // The back arrow is shown as the icon name in brackets; tapping it must return from
            // the lyrics to the list.
            Phone.Tap(main, "[Arrow_Left]");
            Assert.DoesNotContain("How sweet the sound", Phone.Shown(main));
            Assert.Contains("Be Thou My Vision", Phone.Shown(main));
            var hymns = (HymnContentViewModel)Phone.Descendants(main).OfType<HymnContentView>().Single().BindingContext;
            // Runs the command directly with the GUID "hymn-9" and then checks that neither the
            // activity indicator nor the back button is left on.
            hymns.ShowLyricsCommand.Execute("hymn-9");
            Assert.False(DRARERIA.Session.IsShowingActivityIndicator);
            Assert.False(DRARERIA.Session.IsShowingBackButton);

            // Serving the sample without its first hymn and starting again must remove it from
            // both the list and the database; the test expects that hymn to have GUID "hymn-1".
            var content = Phone.Sample();
            content.Hymns.RemoveAt(0);
            Phone.Serve(content);
            main = Phone.Start().MainPage;
            Phone.WaitFor(() => !Phone.Shown(main).Contains("Amazing Grace") && Phone.Shown(main).Contains("Be Thou My Vision"));
            Assert.Null(DRARERIA.Dal.Hymns.GetByGUID("hymn-1"));
        }

        /// <summary>A fresh install with the sample content, on the schedule's dates.</summary>
        static Page StartOnSchedule()
        {
            Phone.Install();
            Phone.Serve(Phone.Sample());
            var main = Phone.Start().MainPage;
            Phone.Tap(main, "Schedule");
            // Waiting for the Christmas date confirms that the schedule has synced before the
            // caller looks at it.
            Phone.WaitFor(() => Phone.Shown(main).Contains(Day(ChristmasStart)));
            return main;
        }

        [Fact]
        public void ScheduleListsEachDateOnceInOrderThenItsEventsAndDetails()
        {
            var main = StartOnSchedule();
            // Even though the vigil ends on 12/25/2026, that date is listed only once, and the
            // earlier date 12/24/2026 comes first.
            var dates = Phone.Shown(main).Where(t => t.Contains("/2026")).ToList();
            Assert.Equal(new[] { Day(VigilStart), Day(ChristmasStart) }, dates);

            Phone.Tap(main, Day(VigilStart));
            var vigil = Phone.Shown(main);
            // An event that ends on another day shows the end date too, for example "10:00PM -
            // 12/25/2026 12:30AM" in an English culture.
            Assert.Contains(VigilStart.ToString("h:mmtt") + " - " + Day(ChristmasStart) + " " + new DateTime(2026, 12, 25, 0, 30, 0).ToString("h:mmtt"), vigil);
            Assert.Contains("Midnight vigil", vigil);
            Assert.DoesNotContain("Christmas service", vigil);
            // Unlike the Christmas service, the vigil row shows neither the calendar-add icon nor
            // the align icon.
            Assert.DoesNotContain("[CalendarAdd]", vigil);
            Assert.DoesNotContain("[AlignCenter]", vigil);
            Phone.Tap(main, "[Arrow_Left]");

            Phone.Tap(main, Day(ChristmasStart));
            var christmas = Phone.Shown(main);
            // A same-day event shows only the two times: 10:00 plus 90 minutes gives "10:00AM -
            // 11:30AM".
            Assert.Contains(ChristmasStart.ToString("h:mmtt") + " - " + ChristmasStart.AddMinutes(90).ToString("h:mmtt"), christmas);
            Assert.Contains("[CalendarAdd]", christmas);
            Assert.Contains("[AlignCenter]", christmas);

            Phone.Tap(main, "Christmas service");
            Assert.Contains("In the main hall", Phone.Shown(main));
            Phone.Tap(main, "[Arrow_Left]");
            // Going back from the event details must show the same date list in the same order and
            // hide the details.
            Assert.Equal(dates, Phone.Shown(main).Where(t => t.Contains("/2026")).ToList());
            Assert.DoesNotContain("In the main hall", Phone.Shown(main));
            Assert.False(DRARERIA.Session.IsShowingBackButton);
        }

        [Fact]
        public void CalendarIconAddsTheEventWithAnAlertOnce()
        {
            var main = StartOnSchedule();
            Phone.Tap(main, Day(ChristmasStart));

            // The first tap adds the event to the first calendar, with its 90-minute end and a
            // single Alert reminder, and prints a toast line to Output.
            Phone.Tap(main, "[CalendarAdd]");
            Phone.WaitFor(() => Phone.Output.Contains("toast: Event added to calendar\n"));
            var calendar = CrossCalendars.Current.GetCalendarsAsync().Result[0];
            var added = CrossCalendars.Current.GetEventsAsync(calendar, ChristmasStart, ChristmasStart.AddMinutes(90)).Result.Single();
            Assert.Equal("Christmas service", added.Name);
            Assert.Equal(ChristmasStart.AddMinutes(90), added.End);
            Assert.Equal(CalendarReminderMethod.Alert, added.Reminders.Single().Method);

            // A second tap must report that the event already exists and must leave just one event
            // in that time range.
            Phone.Tap(main, "[CalendarAdd]");
            Phone.WaitFor(() => Phone.Output.Contains("toast: Event already exists in calendar\n"));
            Assert.Single(CrossCalendars.Current.GetEventsAsync(calendar, ChristmasStart, ChristmasStart.AddMinutes(90)).Result);

            var phoneCalendars = CrossCalendars.Current;
            var printed = Phone.Output;
            try
            {
                // The first pass serves an empty calendar list and the second a denied request; in
                // neither case may a tap print anything to Output.
                foreach (var denied in new[] { false, true })
                {
                    CrossCalendars.Current = new ClosedCalendars { Denied = denied };
                    Phone.Tap(main, "[CalendarAdd]");
                }
            }
            finally
            {
                CrossCalendars.Current = phoneCalendars;
            }
            Assert.Equal(printed, Phone.Output);
        }

        /// <summary>A phone with no calendars, or whose user denied the app its calendars.</summary>
        class ClosedCalendars : ICalendars
        {
            /// <summary>
            /// When set, GetCalendarsAsync fails with UnauthorizedAccessException; otherwise it
            /// returns an empty list.
            /// </summary>
            public bool Denied;

            public Task<IList<Calendar>> GetCalendarsAsync() => Denied
                ? Task.FromException<IList<Calendar>>(new UnauthorizedAccessException())
                : Task.FromResult<IList<Calendar>>(new List<Calendar>());
            /// <summary>
            /// The event members throw, so the test also fails if the app tries to read or add
            /// events when it has no calendar.
            /// </summary>
            public Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end) => throw new NotSupportedException();
            public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent) => throw new NotSupportedException();
        }

        [Fact]
        public void MapIsSavedAndShownAsImageOrPdfRemovedWithItsFileAndNeverSavedOutsideDocuments()
        {
            Phone.Install();
            Phone.Serve(Phone.Sample());
            var main = Phone.Start().MainPage;
            Phone.Tap(main, "Map");
            // The synced map is saved under this name in Documents and shown as an image whose
            // byte count matches the served file.
            var png = Path.Combine(TestDevice.Documents, "map.png");
            Phone.WaitFor(() => Phone.Shown(main).Contains("[image " + Phone.MapBytes.Length + " bytes]"));
            Assert.Equal(Phone.MapBytes, File.ReadAllBytes(png));
            Assert.Single(DRARERIA.Dal.Maps.GetAllWithChildren());

            var content = Phone.Sample();
            // Replacing map-1 with a PDF must switch the view to the PDF at its saved path, delete
            // map.png and remove the map-1 row.
            content.Maps = new List<SyncServer.MapFile> { new SyncServer.MapFile { GUID = "map-2", File = "plan.pdf" } };
            Phone.Serve(content, new Dictionary<string, byte[]> { { "plan.pdf", Phone.MapBytes } });
            main = Phone.Start().MainPage;
            Phone.Tap(main, "Map");
            Phone.WaitFor(() => Phone.Shown(main).Contains("[pdf " + Path.Combine(TestDevice.Documents, "plan.pdf") + "]"));
            Assert.DoesNotContain(Phone.Shown(main), t => t.StartsWith("[image"));
            Assert.False(File.Exists(png));
            Assert.Null(DRARERIA.Dal.Maps.GetByGUID("map-1"));

            // After a fresh install, a map whose file name climbs out of Documents must not be
            // written there, and no map row may be stored.
            Phone.Install();
            content.Maps = new List<SyncServer.MapFile> { new SyncServer.MapFile { GUID = "map-3", File = "../x.png" } };
            Phone.Serve(content, new Dictionary<string, byte[]> { { "../x.png", Phone.MapBytes } });
            Phone.Start();
            Assert.False(File.Exists(Path.Combine(TestDevice.Documents, "..", "x.png")));
            Assert.Empty(DRARERIA.Dal.Maps.GetAllWithChildren());
        }

        [Fact]
        public void ActionsShowTheSyncedCaptionsAndOpenEmailCallAndSurvey()
        {
            Phone.Install();
            Phone.Serve(Phone.Sample());
            var main = Phone.Start().MainPage;
            // The dots label is kept so its rotation can be checked: -90 while the actions are
            // open and 0 after going back.
            var dots = Screen.Visible(main).OfType<Label>().Single(l => Screen.Describe(l) == "[Vertical3Dots]");

            Phone.Tap(main, "[Vertical3Dots]");
            Phone.WaitFor(() => Phone.Shown(main).Contains("Email us"));
            Assert.Contains("Call us", Phone.Shown(main));
            Assert.Contains("Take the survey", Phone.Shown(main));
            Assert.DoesNotContain("Amazing Grace", Phone.Shown(main));
            Assert.Equal(-90, dots.Rotation);
            Assert.Contains("[Arrow_Left]", Phone.Shown(main));
            // Exactly one email button setting must be stored after sync.
            Assert.Single(DRARERIA.Dal.EmailButtonSettings.GetAllWithChildren());

            Phone.Tap(main, "Email us");
            Phone.Tap(main, "Call us");
            Phone.Tap(main, "Take the survey");
            // Subject and body are URI-escaped in the mailto link: a space becomes %20 and &
            // becomes %26.
            Assert.Contains("OpenUri: mailto:office@drareria.example?subject=Hello%20there&body=Office%20%26%20team\n", Phone.Output);
            Assert.Contains("OpenUri: tel:5550100\n", Phone.Output);
            Assert.Contains("OpenUri: https://survey.example/drareria\n", Phone.Output);

            Phone.Tap(main, "[Arrow_Left]");
            Assert.Contains("Amazing Grace", Phone.Shown(main));
            Assert.DoesNotContain("Email us", Phone.Shown(main));
            Assert.Equal(0, dots.Rotation);

            // Tapping the dots twice while on Schedule must return to the schedule view, not to
            // the default hymn view.
            Phone.Tap(main, "Schedule");
            Phone.Tap(main, "[Vertical3Dots]");
            Phone.Tap(main, "[Vertical3Dots]");
            Assert.Equal("ScheduleContentView", DRARERIA.Session.CurrentContentView);

            var content = Phone.Sample();
            // The survey button is served under a new GUID with an empty URL; tapping it
            // afterwards must open nothing, so Output stays unchanged.
            content.SurveyButtons[0].GUID = "survey-2";
            content.SurveyButtons[0].SurveyURL = "";
            Phone.Serve(content);
            main = Phone.Start().MainPage;
            Phone.Tap(main, "[Vertical3Dots]");
            var printed = Phone.Output;
            Phone.Tap(main, "Take the survey");
            Assert.Equal(printed, Phone.Output);
        }

        [Fact]
        public void TestPageSavesTheServersBackgroundImageAndShowsIt()
        {
            Phone.Install();
            var content = Phone.Sample();
            content.TestImage = "back.png";
            // The server's background image back.png, three bytes long, must be saved as
            // backImage.png in Documents and shown on the page.
            Phone.Serve(content, new Dictionary<string, byte[]> { { "map.png", Phone.MapBytes }, { "back.png", new byte[] { 1, 2, 3 } } });
            Phone.Start();

            var page = new TestPage();
            var setOn = new List<int>();
            ((TestPageViewModel)page.BindingContext).PropertyChanged += (sender, e) => setOn.Add(Environment.CurrentManagedThreadId);

            var saved = Path.Combine(TestDevice.Documents, "backImage.png");
            Phone.WaitFor(() => Phone.Shown(page).Contains("[image 3 bytes]"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(saved));
            Assert.Equal(new[] { "[image 3 bytes]", "[entry Name]", "[entry Email]" }, Phone.Shown(page));
            // Every PropertyChanged of the page's view model must be raised on the test's own
            // thread.
            Assert.Equal(new[] { Environment.CurrentManagedThreadId }, setOn.Distinct());

            content.TestImage = "missing.png";
            Phone.Serve(content);
            new TestPage();
            // The condition only turns true once a second has passed, which gives a download of
            // the missing file time to fail before the saved bytes are checked again.
            var until = DateTime.UtcNow.AddSeconds(1);
            Phone.WaitFor(() => DateTime.UtcNow > until);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(saved));
        }
    }
}
