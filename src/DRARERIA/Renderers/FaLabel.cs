/*
 * Defines two Xamarin.Forms views. The first is a Label subclass that sets FontFamily to the
 * FontAwesome family name in both constructors, so the one-character strings in its nested Icon
 * class show as glyphs when assigned to Text. The second is a WebView subclass that adds a
 * bindable string Uri. The label gets its icon either from the constructor argument or by setting
 * Text later, and nothing else in it changes the font.
 */
using System;
using Xamarin.Forms;

namespace DRARERIA.Renderers
{
    /// <summary>
    /// A Label that uses Font Awesome to display
    /// </summary>
    public class FAIconLabel : Xamarin.Forms.Label
    {
        /// <summary>
        /// The typeface to use
        /// </summary>
        public const string Typeface = "FontAwesome";
        /// <summary>
        /// Each field is a one-character string meant for the Text of an FAIconLabel. The fields
        /// are static readonly rather than const, so they cannot appear in attribute arguments or
        /// switch case labels.
        /// </summary>
        public static class Icon
        {
            public static readonly string Bars = "\uF0C9";
            public static readonly string User = "\uF007";
            public static readonly string Cog = "\uF013";
            public static readonly string Cogs = "\uF085";
            public static readonly string LogOut = "\uF08B";
            public static readonly string Home = "\uF015";
            public static readonly string CloudUpload = "\uF093";
            public static readonly string Paperclip = "\uF0C6";
            public static readonly string PlusCircle = "\uF055";
            public static readonly string FileAlt = "\uF15C";
            public static readonly string File = "\uF15B";
            public static readonly string Tasks = "\uF0AE";
            public static readonly string List_OL = "\uF0CB";
            public static readonly string Angle_Down = "\uF107";
            public static readonly string Arrow_Down = "\uF063";
            /// <summary>
            /// Holds the same character as Bars, so both names render the identical glyph.
            /// </summary>
            public static readonly string Bars_3 = "\uF0C9";
            public static readonly string List_Alt = "\uF022";
            public static readonly string SiteMap = "\uF0E8";
            public static readonly string Window_Minimize = "\uF2D1";
            public static readonly string Arrow_Left = "\uF060";
            public static readonly string Arrow_Right = "\uF061";
            public static readonly string Camera = "\uF030";
            public static readonly string VideoCamera = "\uF03D";
            public static readonly string FileVideo = "\uF1C8";
            public static readonly string FileImage = "\uF1C5";
            public static readonly string Comment = "\uF075";
            public static readonly string Trash = "\uF1F8";
            public static readonly string Play_Circle = "\uF144";
            public static readonly string Sort_AZDown = "\uF15D";
            public static readonly string Sort_19Down = "\uF162";
            public static readonly string Clock = "\uF017";
            public static readonly string MusicSymbole = "\uF001";
            public static readonly string Map = "\uF279";
            public static readonly string Calendar = "\uF073";
            public static readonly string Chat = "\uF086";
            public static readonly string CalendarAdd = "\uF271";
            public static readonly string AlignCenter = "\uF037";
            public static readonly string Vertical3Dots = "\uF142";
            public static readonly string Question = "\uF128";
            public static readonly string Phone = "\uF095";
            public static readonly string Headset = "\uF590";
            public static readonly string Email = "\uF0E0";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FAIconLabel"/> class.
        /// </summary>
        public FAIconLabel() : base()
        {
            // A plain new FAIconLabel() with no argument binds to this overload, not the
            // optional-parameter one below, because C# overload resolution prefers the candidate
            // that needs no omitted optional arguments.
            this.FontFamily = Typeface;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="FAIconLabel"/> class.
        /// </summary>
        public FAIconLabel(string fontAwesomeIcon = null) : base()
        {
            this.FontFamily = Typeface;
            // Text is set straight from the argument. An explicit null reaches this overload and
            // leaves the label without text.
            this.Text = fontAwesomeIcon;
        }
    }

    /// <summary>
    /// A WebView with a bindable Uri for showing PDF documents
    /// </summary>
    public class PDFWebView : WebView
    {
        // Create the binding(s)
        public static readonly BindableProperty UriProperty =
        BindableProperty.Create("Uri", typeof(string), typeof(PDFWebView), default(string));

        /// <summary>
        /// Reads and writes go through UriProperty instead of a field, so XAML bindings can set the
        /// value and change notifications are raised. Its registered name "Uri" matches this
        /// property, and its default is null.
        /// </summary>
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        } // End of Uri
    }
}
