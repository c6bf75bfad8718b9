/*
 * UI tests for the app shell: the start view and lifecycle log, the side menu's highlighting and
 * back-stack unwinding, the iOS top-bar spacer, pinch-to-zoom limits, translated captions and the
 * two value converters. Find and Caption use Single, so a test fails when the element it looks for
 * is missing or appears more than once. Most tests install and start the app with the sample
 * content first so that the app's resources and synced data are in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARERIA.Converters;
using DRARERIA.Converters.Parameters;
using DRARERIA.Localization;
using DRARERIA.Views;
using DRARERIA.Views.Content;
using DRARERIA.Views.Controls;
using Xamarin.Forms;
using Xunit;

namespace DRARERIA.Tests
{
    public class ViewTests
    {
        static T Find<T>(Element root) => Phone.Descendants(root).OfType<T>().Single();

        static Label Caption(Element root, string text) => Phone.Descendants(root).OfType<Label>().Single(l => l.Text == text);

        [Fact]
        public void AppStartsOnTheDefaultContentViewAndPrintsItsLifecycle()
        {
            Phone.Install();
            Phone.Serve(Phone.Sample());
            var app = Phone.Start();
            // Sending sleep and resume adds the OnSleep and OnResume lines that the lifecycle
            // assertion checks for.
            app.SendSleep();
            app.SendResume();

            var main = Assert.IsType<MainView>(app.MainPage);
            // The DefaultSelectedPage resource names the start view, so only the hymn view may be
            // visible at first.
            Assert.Equal("HymnContentView", app.Resources["DefaultSelectedPage"]);
            Assert.True(Find<HymnContentView>(main).IsVisible);
            Assert.False(Find<ScheduleContentView>(main).IsVisible);
            Assert.False(Find<MapContentView>(main).IsVisible);
            Assert.False(Find<ActionContentView>(main).IsVisible);
            foreach (var line in new[] { "App initializing", "App done initializing", "App OnStart", "App OnSleep", "App OnResume" })
                Assert.Contains(line + "\n", Phone.Output);
        }

        [Fact]
        public void MenuShowsItsViewHighlightsItsEntryAndUnwindsTheBackStack()
        {
            Phone.Install();
            Phone.Serve(Phone.Sample());
            var app = Phone.Start();
            var main = app.MainPage;
            Phone.WaitFor(() => Phone.Shown(main).Contains("Amazing Grace"));
            // Opening a hymn turns on the back button; choosing a menu entry must then turn it off
            // again.
            Phone.Tap(main, "Amazing Grace");
            Assert.True(DRARERIA.Session.IsShowingBackButton);
            // The Grid that holds the caption is the menu entry whose scale and colors are
            // checked.
            var scheduleEntry = (Grid)Caption(main, "Schedule").Parent;
            var scales = new List<double>();
            scheduleEntry.PropertyChanged += (s, e) => { if (e.PropertyName == "Scale") scales.Add(scheduleEntry.Scale); };

            Phone.Tap(main, "Schedule");

            Assert.True(Find<ScheduleContentView>(main).IsVisible);
            Assert.False(Find<HymnContentView>(main).IsVisible);
            Assert.False(DRARERIA.Session.IsShowingBackButton);
            Phone.WaitFor(() => scales.Count == 2);
            // The chosen entry must scale down to 0.70 and then back to 1.0.
            Assert.Equal(new[] { 0.70, 1.0 }, scales);
            var resources = app.Resources;
            // The chosen entry uses Primary, TextLight and bold, and the other entries use
            // PrimaryLight, TextDark and no attributes.
            Assert.Equal(resources["Primary"], scheduleEntry.BackgroundColor);
            Assert.Equal(resources["TextLight"], Caption(main, "Schedule").TextColor);
            Assert.Equal(FontAttributes.Bold, Caption(main, "Schedule").FontAttributes);
            foreach (var other in new[] { "Hymns", "Map" })
            {
                Assert.Equal(resources["PrimaryLight"], ((Grid)Caption(main, other).Parent).BackgroundColor);
                Assert.Equal(resources["TextDark"], Caption(main, other).TextColor);
                Assert.Equal(FontAttributes.None, Caption(main, other).FontAttributes);
            }

            // The hymn list, rather than the hymn opened before, must be shown, because the back
            // stack was unwound.
            Phone.Tap(main, "Hymns");
            Assert.Contains("Be Thou My Vision", Phone.Shown(main));
        }

        [Fact]
        public void TopBarSpacerFollowsTheStatusBarWhenTheOrientationChanges()
        {
            Phone.Install();
            Phone.Serve(Phone.Sample());
            // With a 20-point status bar at start, the spacer row is 20 high and visible.
            TestDevice.StatusBarHeight = 20;
            var app = Phone.Start();
            var spacer = (Grid)Find<IOSTopBarControl>(app.MainPage).Content;
            Assert.True(spacer.IsVisible);
            Assert.Equal(new GridLength(20), spacer.RowDefinitions[0].Height);

            TestDevice.StatusBarHeight = 0;
            // Laying out in landscape (667 by 375) while the status bar is 0 must hide the spacer.
            // Setting the height back to 20 afterwards does not show it again until the next
            // layout.
            app.MainPage.Layout(new Rectangle(0, 0, 667, 375));
            TestDevice.StatusBarHeight = 20;

            Assert.False(spacer.IsVisible);
        }

        [Fact]
        public void PinchScalesTheContentAndSettlesItBetweenOneAndFour()
        {
            Phone.Install();
            Phone.Serve(Phone.Sample());
            var app = Phone.Start();
            var content = Phone.Descendants(app.MainPage).OfType<StackLayout>().Single(s => s.GestureRecognizers.OfType<PinchGestureRecognizer>().Any());
            var pinch = content.GestureRecognizers.OfType<PinchGestureRecognizer>().Single();
            void Send(GestureStatus status, double scale) => pinch.SendPinch(content, status, scale, new Point(0.5, 0.5));

            // A reading of 1.25 is applied, but a jump to 3 leaves the scale at 1.25. Twenty more
            // 1.25 readings carry it to 4.6, above the limit while the pinch runs, and completing
            // the gesture settles it at 4.
            Send(GestureStatus.Started, 1);
            Send(GestureStatus.Running, 1.25);
            Assert.Equal(1.25, content.Scale);
            Send(GestureStatus.Running, 3);
            Assert.Equal(1.25, content.Scale);
            for (var i = 0; i < 20; i++)
                Send(GestureStatus.Running, 1.25);
            Assert.Equal(4.6, content.Scale, 6);
            Send(GestureStatus.Completed, 1);
            Assert.Equal(4, content.Scale);

            // Pinching below 1 settles back at 1 when the gesture completes.
            content.Scale = 1;
            Send(GestureStatus.Started, 1);
            Send(GestureStatus.Running, 0.9);
            Send(GestureStatus.Completed, 1);
            Assert.Equal(1, content.Scale);
        }

        [Fact]
        public void TranslateGivesTheMenuCaptionsAndFailsOnAnUnknownKeyNamingIt()
        {
            Phone.Install();

            Assert.Equal("Schedule", new TranslateExtension { Text = "Schedule" }.ProvideValue(null));
            // An unknown key throws ArgumentException, and its message quotes the key.
            var error = Assert.Throws<ArgumentException>(() => new TranslateExtension { Text = "Sermons" }.ProvideValue(null));
            Assert.Contains("'Sermons'", error.Message);
        }

        [Fact]
        public void ConvertersFollowTheirParameters()
        {
            Phone.Install();
            Phone.Serve(Phone.Sample());
            var resources = Phone.Start().Resources;
            var empty = new IsValueNullOrEmptyConverter();
            object IsEmpty(object value, bool invert, IsValueNullOrEmptyConverter_Params.types type) =>
                empty.Convert(value, typeof(object), new IsValueNullOrEmptyConverter_Params { shouldInvert = invert, type = type, iconName = "AlignCenter" }, null);

            // In Boolean mode the converter returns whether the value is null or empty, and invert
            // flips that. In Icon mode with invert, a non-empty value gives the icon and an empty
            // one gives "".
            Assert.Equal(true, IsEmpty(null, false, IsValueNullOrEmptyConverter_Params.types.Boolean));
            Assert.Equal(false, IsEmpty("lyrics", false, IsValueNullOrEmptyConverter_Params.types.Boolean));
            Assert.Equal(true, IsEmpty("lyrics", true, IsValueNullOrEmptyConverter_Params.types.Boolean));
            Assert.Equal(Renderers.FAIconLabel.Icon.AlignCenter, IsEmpty("details", true, IsValueNullOrEmptyConverter_Params.types.Icon));
            Assert.Equal("", IsEmpty("", true, IsValueNullOrEmptyConverter_Params.types.Icon));

            var equal = new ParameterStringEqualToValueStringConverter();
            object Equal(object value, ParameterStringEqualToValueStringConverter_Params.types type, bool invert = false) =>
                equal.Convert(value, typeof(object), new ParameterStringEqualToValueStringConverter_Params { parameter = "True", shouldInvert = invert, type = type, iconName = "CalendarAdd" }, null);

            // The value's text is compared with the parameter "True" without regard to case, and a
            // bool true matches too. The result picks the boolean, the icon, bold or none, or one
            // of two resource colors.
            Assert.Equal(true, Equal("true", ParameterStringEqualToValueStringConverter_Params.types.Boolean));
            Assert.Equal(false, Equal("true", ParameterStringEqualToValueStringConverter_Params.types.Boolean, true));
            Assert.Equal(Renderers.FAIconLabel.Icon.CalendarAdd, Equal(true, ParameterStringEqualToValueStringConverter_Params.types.Icon));
            Assert.Equal("", Equal(false, ParameterStringEqualToValueStringConverter_Params.types.Icon));
            Assert.Equal(FontAttributes.Bold, Equal("True", ParameterStringEqualToValueStringConverter_Params.types.FontAttribute));
            Assert.Equal(FontAttributes.None, Equal("False", ParameterStringEqualToValueStringConverter_Params.types.FontAttribute));
            Assert.Equal(resources["Primary"], Equal("True", ParameterStringEqualToValueStringConverter_Params.types.BackgroundColor));
            Assert.Equal(resources["PrimaryLight"], Equal("False", ParameterStringEqualToValueStringConverter_Params.types.BackgroundColor));
            Assert.Equal(resources["TextLight"], Equal("True", ParameterStringEqualToValueStringConverter_Params.types.TextColor));
            Assert.Equal(resources["TextDark"], Equal("False", ParameterStringEqualToValueStringConverter_Params.types.TextColor));

            // Passing a plain string instead of a parameter object must throw exactly Exception,
            // as Assert.Throws does not accept subclasses.
            Assert.Throws<Exception>(() => empty.Convert("", typeof(bool), "Boolean", null));
            Assert.Throws<Exception>(() => equal.Convert("", typeof(bool), "True", null));
        }
    }
}
