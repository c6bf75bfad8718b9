// Stand-in for Xamarin.Forms' value types and services that DRARERIA uses: colours, lengths,
// animations (the final value is set at once), Device.OpenUri (printed), the main thread's queue
// (run by the host) and DependencyService.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public readonly record struct Color(double R, double G, double B, double A)
    {
        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color Black = new Color(0, 0, 0, 1);
        public static readonly Color White = new Color(1, 1, 1, 1);

        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            // Only the six- and eight-digit forms come out right here; Xamarin.Forms' FromHex also
            // reads the three- and four-digit shorthand (#RGB, #ARGB).
            if (hex.Length == 6)
                hex = "FF" + hex;
            var argb = uint.Parse(hex, NumberStyles.HexNumber);
            return new Color((argb >> 16 & 255) / 255.0, (argb >> 8 & 255) / 255.0, (argb & 255) / 255.0, (argb >> 24) / 255.0);
        }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public readonly record struct GridLength(double Value, GridUnitType GridUnitType)
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }

        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
    }

    public readonly record struct Thickness(double Left, double Top, double Right, double Bottom)
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
    }

    public readonly record struct Rectangle(double X, double Y, double Width, double Height);

    public readonly record struct Point(double X, double Y);

    public enum LayoutAlignment { Start, Center, End, Fill }

    public readonly record struct LayoutOptions(LayoutAlignment Alignment, bool Expands)
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public class Easing
    {
        /// <summary>
        /// These easings carry no curve; in Xamarin.Forms an Easing maps the time fraction through
        /// its Ease function.
        /// </summary>
        public static readonly Easing Linear = new Easing();
        public static readonly Easing SpringOut = new Easing();
        public static readonly Easing CubicOut = new Easing();
    }

    public static class ViewExtensions
    {
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null)
        {
            view.Rotation = rotation;
            return Task.FromResult(true);
        }

        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
        {
            view.Scale = scale;
            return Task.FromResult(true);
        }
    }

    public abstract class ImageSource
    {
        public static ImageSource FromStream(Func<Stream> stream)
        {
            // Stream here is the given function itself, called directly; in Xamarin.Forms
            // StreamImageSource.Stream is a Func<CancellationToken, Task<Stream>> that wraps the
            // given function.
            return new StreamImageSource { Stream = stream };
        }
    }

    public class StreamImageSource : ImageSource
    {
        public Func<Stream> Stream { get; set; }
    }

    public static class Device
    {
        public static string RuntimePlatform { get; set; }

        public static void OpenUri(Uri uri)
        {
            Console.WriteLine("OpenUri: " + uri.OriginalString);
        }

        static readonly ConcurrentQueue<Action> mainThreadQueue = new ConcurrentQueue<Action>();

        /// <summary>Queues the action for the main thread: it runs when the host next runs the main thread's queue.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            mainThreadQueue.Enqueue(action);
        }

        /// <summary>
        /// Stands in for the platform's main loop: the host calls it on its main thread, which runs what was queued,
        /// in order, with a context that queues each await's continuation back to it.
        /// </summary>
        public static void RunMainThreadQueue()
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            try
            {
                while (mainThreadQueue.TryDequeue(out var action))
                    action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state)
            {
                BeginInvokeOnMainThread(() => callback(state));
            }
        }
    }

    /// <summary>Implementations are registered by type; Get gives one shared instance of the last one registered for T.</summary>
    public static class DependencyService
    {
        static readonly List<Type> registered = new List<Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class
        {
            lock (registered)
                registered.Add(typeof(T));
        }

        public static T Get<T>() where T : class
        {
            lock (registered)
            {
                if (!instances.TryGetValue(typeof(T), out var instance))
                {
                    var type = registered.LastOrDefault(t => typeof(T).IsAssignableFrom(t));
                    if (type == null)
                        return null;
                    instances[typeof(T)] = instance = Activator.CreateInstance(type);
                }
                return (T)instance;
            }
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public static class NumericExtensions
    {
        public static double Clamp(this double self, double min, double max)
        {
            return Math.Min(max, Math.Max(min, self));
        }
    }
}
