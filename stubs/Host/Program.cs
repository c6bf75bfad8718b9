// Stand-in for the phone: does what DRARERIA's platform projects do (implements IDevice, registers
// it, starts the App and shows its page), shows the page as text and takes typed commands.
// Usage: Host <server url> <documents folder> [page]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DRARERIA.Renderers;
using Xamarin.Forms;

namespace DRARERIA.Host
{
    class HostDevice : IDevice
    {
        internal static string Documents;
        internal static bool Landscape;

        public string GetDocumentsPath()
        {
            Directory.CreateDirectory(Documents);
            return Documents;
        }

        public bool DeleteFile(string path)
        {
            if (!File.Exists(path))
                return false;
            File.Delete(path);
            return true;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void SetLocale(CultureInfo ci)
        {
            CultureInfo.CurrentUICulture = ci;
        }

        public GridLength GetStatusBarHeight()
        {
            return new GridLength(Landscape ? 0 : 20);
        }

        public string GetVideoThumbnail(string videoPath)
        {
            throw new NotSupportedException();
        }

        public string GetImageThumbnail(string imagePath)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>Passes the app's output on, noting when it last wrote.</summary>
    class WatchedWriter : TextWriter
    {
        readonly TextWriter inner;

        public WatchedWriter(TextWriter inner)
        {
            this.inner = inner;
        }

        public DateTime LastWrite { get; private set; } = DateTime.UtcNow;
        public override Encoding Encoding => inner.Encoding;

        public override void Write(char value)
        {
            LastWrite = DateTime.UtcNow;
            inner.Write(value);
        }

        public override void Write(string value)
        {
            LastWrite = DateTime.UtcNow;
            inner.Write(value);
        }
    }

    static class Program
    {
        static readonly Rectangle Portrait = new Rectangle(0, 0, 375, 667);
        static readonly Rectangle Landscape = new Rectangle(0, 0, 667, 375);
        static WatchedWriter output;

        static void Main(string[] args)
        {
            output = new WatchedWriter(Console.Out);
            Console.SetOut(TextWriter.Synchronized(output));

            HostDevice.Documents = Path.GetFullPath(args[1]);
            DependencyService.Register<HostDevice>();
            Xamarin.Forms.Device.RuntimePlatform = "iOS";
            DRARERIA.CRACMethods.ServerAddress = args[0];

            var app = new App();
            app.SendStart();
            var page = args.Length > 2 ? (Page)Activator.CreateInstance(typeof(App).Assembly.GetTypes().Single(t => t.Name == args[2])) : app.MainPage;
            page.Layout(Portrait);
            Show(page);

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var words = line.Trim().Split(' ', 2);
                var rest = words.Length > 1 ? words[1].Trim() : "";
                switch (words[0])
                {
                    case "tap":
                        if (!Screen.Tap(page, rest))
                            Console.WriteLine("nothing visible that takes a tap shows '" + rest + "'");
                        break;
                    case "pinch":
                        Pinch(page, double.Parse(rest, CultureInfo.InvariantCulture));
                        break;
                    case "rotate":
                        HostDevice.Landscape = !HostDevice.Landscape;
                        page.Layout(HostDevice.Landscape ? Landscape : Portrait);
                        break;
                    case "sleep":
                        app.SendSleep();
                        break;
                    case "resume":
                        app.SendResume();
                        break;
                    default:
                        Console.WriteLine("commands: tap <text>, pinch <scale>, rotate, sleep, resume, quit");
                        break;
                }
                Show(page);
            }
        }

        /// <summary>Runs the main thread's queue until the app's work has settled, then writes one line per visible view.</summary>
        static void Show(Page page)
        {
            var until = DateTime.UtcNow.AddSeconds(15);
            do
            {
                Xamarin.Forms.Device.RunMainThreadQueue();
                Thread.Sleep(100);
            }
            while (DateTime.UtcNow < until && (DRARERIA.Session.IsShowingActivityIndicator || DateTime.UtcNow - output.LastWrite < TimeSpan.FromMilliseconds(400)));

            var lines = new StringBuilder("----\n");
            foreach (var view in Screen.Visible(page))
            {
                var text = Screen.Describe(view);
                if (string.IsNullOrEmpty(text))
                    continue;
                var scale = Screen.Scale(view);
                lines.Append(text).Append(scale == 1 ? "" : " (scale " + scale.ToString("0.##", CultureInfo.InvariantCulture) + ")").Append('\n');
            }
            Console.Write(lines.Append("> "));
        }

        static void Pinch(Page page, double scale)
        {
            var view = Screen.Visible(page).FirstOrDefault(v => v.GestureRecognizers.OfType<PinchGestureRecognizer>().Any());
            var pinch = view?.GestureRecognizers.OfType<PinchGestureRecognizer>().First();
            pinch?.SendPinch(view, GestureStatus.Started, 1, new Point(0.5, 0.5));
            pinch?.SendPinch(view, GestureStatus.Running, scale, new Point(0.5, 0.5));
            pinch?.SendPinch(view, GestureStatus.Completed, 1, new Point(0.5, 0.5));
        }
    }

    /// <summary>The page as a person sees it: the visible views in tree order, as text, and taps on them.</summary>
    public static class Screen
    {
        public static IEnumerable<View> Visible(Element element)
        {
            foreach (var child in element.LogicalChildren)
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                if (child is View view)
                    yield return view;
                foreach (var descendant in Visible(child))
                    yield return descendant;
            }
        }

        public static string Describe(View view)
        {
            switch (view)
            {
                case FAIconLabel icon:
                    var name = typeof(FAIconLabel.Icon).GetFields().FirstOrDefault(f => (string)f.GetValue(null) == icon.Text)?.Name;
                    return name == null ? icon.Text : "[" + name + "]";
                case Label label:
                    return label.Text;
                case Entry entry:
                    return "[entry " + entry.Placeholder + "]";
                case Image image:
                    using (var stream = (image.Source as StreamImageSource)?.Stream() ?? Stream.Null)
                        return "[image " + stream.Length + " bytes]";
                case PDFWebView pdf:
                    return "[pdf " + pdf.Uri + "]";
                case BoxView _:
                    return "[box]";
            }
            return null;
        }

        public static double Scale(Element element)
        {
            return element == null ? 1 : ((element as VisualElement)?.Scale ?? 1) * Scale(element.Parent);
        }

        /// <summary>Taps the visible view showing the text: the nearest tap recognizer from it upward gets it.</summary>
        public static bool Tap(Element page, string text)
        {
            var target = Visible(page).FirstOrDefault(v => Describe(v) == text);
            for (Element element = target; element != null; element = element.Parent)
            {
                var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped((View)element);
                    return true;
                }
            }
            return false;
        }
    }
}
