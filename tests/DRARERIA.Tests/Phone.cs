/*
 * Gives the tests a phone without a device: TestDevice is the IDevice the app gets through
 * DependencyService, and Phone sets up everything around it. Its static constructor sends all
 * console output to a buffer read through Output and registers the device. Install then gives each
 * test a new documents folder and data layer, Serve writes what the sync server stub will answer,
 * and Start builds the App against that server and runs the main thread queue until every sync
 * flag is set. The server is started once, lazily, and shared, and these shared statics are why
 * the assembly turns off test parallelization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DRARERIA.Host;
using Xamarin.Forms;
using Xunit;
using static DRARERIA.RestAPI.CRACResponse;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRARERIA.Tests
{
    /// <summary>The tests' phone: a documents folder of their own and a status bar height they set.</summary>
    public class TestDevice : IDevice
    {
        /// <summary>
        /// Install sets this to a new temp folder; GetDocumentsPath returns it as is and does not
        /// create it.
        /// </summary>
        public static string Documents;
        public static double StatusBarHeight = 20;

        public string GetDocumentsPath() => Documents;

        public bool DeleteFile(string path)
        {
            // Existence is checked before deleting, so the result tells whether there was a file
            // to remove.
            var there = File.Exists(path);
            File.Delete(path);
            return there;
        }

        public CultureInfo GetCurrentCultureInfo() => CultureInfo.InvariantCulture;
        /// <summary>
        /// Does nothing, so the culture stays invariant whatever locale the app asks for.
        /// </summary>
        public void SetLocale(CultureInfo ci) { }
        public GridLength GetStatusBarHeight() => new GridLength(StatusBarHeight);
        public string GetVideoThumbnail(string videoPath) => throw new NotSupportedException();
        public string GetImageThumbnail(string imagePath) => throw new NotSupportedException();
    }

    /// <summary>Starts the app as the platform projects do, against the sync server stand-in on 127.0.0.1.</summary>
    static class Phone
    {
        /// <summary>
        /// One temp folder serves the whole test run; Serve creates the content subfolder and
        /// writes the content file in it.
        /// </summary>
        static readonly string serverFolder = Directory.CreateTempSubdirectory("drareria-server").FullName;
        static readonly string contentFile = Path.Combine(serverFolder, "content", "content.json");
        /// <summary>
        /// Starts on the first read of Value and then serves every later test; with port 0 a free
        /// port is picked, and the bound address from app.Urls, plus a trailing slash, becomes the
        /// app's server address.
        /// </summary>
        static readonly Lazy<string> server = new Lazy<string>(() =>
        {
            var app = SyncServer.Create(new[] { contentFile, "--urls", "http://127.0.0.1:0" });
            app.StartAsync().Wait();
            return app.Urls.First() + "/";
        });
        static readonly StringBuilder printed = new StringBuilder();

        static Phone()
        {
            // Everything the app writes to the console, such as the toast and OpenUri lines of the
            // stubs, collects in printed for Output.
            Console.SetOut(new StringWriter(printed));
            DependencyService.Register<TestDevice>();
            Xamarin.Forms.Device.RuntimePlatform = "iOS";
        }

        public static string Output
        {
            // The buffer is read under a lock on Console.Out, the writer that wraps it after
            // SetOut.
            get { lock (Console.Out) return printed.ToString(); }
        }

        /// <summary>A fresh install: an empty documents folder and its own database.</summary>
        public static void Install()
        {
            TestDevice.Documents = Directory.CreateTempSubdirectory("drareria-documents").FullName;
            // DRARERIA's private static _dal is replaced through reflection so the data layer
            // opens its database in the new folder; Documents has to be set first.
            SetStatic("_dal", new CORADAL());
        }

        /// <summary>
        /// The schedules are listed out of date order, and the map and TestImage both name map.png,
        /// the one file Serve writes by default.
        /// </summary>
        public static SyncServer.Content Sample() => new SyncServer.Content
        {
            Hymns =
            {
                new HymnResponse { GUID = "hymn-1", Title = "Amazing Grace", Lyrics = "How sweet the sound" },
                new HymnResponse { GUID = "hymn-2", Title = "Be Thou My Vision", Lyrics = "O Lord of my heart" }
            },
            Schedules =
            {
                new ScheduleResponse { GUID = "event-2", DateTimeStart = new DateTime(2026, 12, 25, 10, 0, 0), DateTimeEnd = new DateTime(2026, 12, 25, 11, 30, 0), ShortDescription = "Christmas service", DetailedDescription = "In the main hall", CalendarEventCreationButtonEnabled = true },
                new ScheduleResponse { GUID = "event-1", DateTimeStart = new DateTime(2026, 12, 24, 22, 0, 0), DateTimeEnd = new DateTime(2026, 12, 25, 0, 30, 0), ShortDescription = "Midnight vigil", DetailedDescription = "" }
            },
            Maps = { new SyncServer.MapFile { GUID = "map-1", File = "map.png" } },
            EmailButtons = { new EmailButtonSettingResponse { GUID = "email-1", ButtonCaption = "Email us", EmailAddress = "office@drareria.example", Subject = "Hello there", Body = "Office & team" } },
            CallButtons = { new CallButtonSettingResponse { GUID = "call-1", ButtonCaption = "Call us", PhoneNumber = "5550100" } },
            SurveyButtons = { new SurveyButtonSettingResponse { GUID = "survey-1", ButtonCaption = "Take the survey", SurveyURL = "https://survey.example/drareria" } },
            TestImage = "map.png"
        };

        /// <summary>What the server holds from now on; each file is written beside the content file.</summary>
        public static void Serve(SyncServer.Content content, Dictionary<string, byte[]> files = null)
        {
            // With no files given, only map.png holding MapBytes is written, which matches
            // Sample's map and TestImage.
            files = files ?? new Dictionary<string, byte[]> { { "map.png", MapBytes } };
            Directory.CreateDirectory(Path.GetDirectoryName(contentFile));
            foreach (var file in files)
                File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(contentFile), file.Key), file.Value);
            // The server stub reads this file again at each request, so a later Serve changes what
            // the next sync gets without restarting the server.
            File.WriteAllText(contentFile, System.Text.Json.JsonSerializer.Serialize(content));
        }

        public static readonly byte[] MapBytes = Encoding.ASCII.GetBytes("a map of the hall");

        /// <summary>A start of the app (a new session, so it syncs again), shown on a portrait phone once every sync is done, each on the main thread.</summary>
        public static App Start()
        {
            SetStatic("_session", null);
            DRARERIA.CRACMethods.ServerAddress = server.Value;
            var app = new App();
            app.SendStart();
            app.MainPage.Layout(new Rectangle(0, 0, 375, 667));
            // The session is read after start and layout, and the handler below is attached only
            // then, so changes made during SendStart are not checked.
            var session = DRARERIA.Session;
            var mainThread = Environment.CurrentManagedThreadId;
            var offMainThread = false;
            // Notes whether any session property changed on a thread other than the test's own,
            // which plays the main thread here.
            session.PropertyChanged += (sender, e) => offMainThread |= Environment.CurrentManagedThreadId != mainThread;
            // WaitFor runs the main thread queue between checks, which is where the syncs'
            // continuations run.
            WaitFor(() => session.didSyncHymns && session.didSyncSchedules && session.didSyncMaps && session.didSyncButtonSettings);
            Assert.False(offMainThread, "a sync changed the session off the main thread");
            return app;
        }

        static void SetStatic(string field, object value)
        {
            typeof(DRARERIA).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        public static void WaitFor(Func<bool> condition)
        {
            // At most 100 rounds of running the queue and sleeping 100 ms, about ten seconds,
            // after which the assert fails if the condition is still false.
            for (var tries = 0; tries < 100 && !condition(); tries++)
            {
                Xamarin.Forms.Device.RunMainThreadQueue();
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        public static List<string> Shown(Element page)
        {
            // The same texts the Host's Show writes, without the scale suffix, with views that
            // have no description left out.
            return Screen.Visible(page).Select(Screen.Describe).Where(t => !string.IsNullOrEmpty(t)).ToList();
        }

        public static void Tap(Element page, string text)
        {
            Assert.True(Screen.Tap(page, text), "nothing visible takes a tap on " + text);
        }

        public static IEnumerable<Element> Descendants(Element element)
        {
            // Every element below, depth first with each parent before its children, hidden ones
            // included, unlike Screen.Visible.
            return element.LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));
        }
    }
}
