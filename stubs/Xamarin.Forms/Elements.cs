// Stand-in for Xamarin.Forms' elements: the pages, layouts and views that DRARERIA's XAML uses,
// holding their values and their children. Nothing is drawn; a page given a size raises
// SizeChanged on its elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public class Element : BindableObject
    {
        public Element Parent
        {
            get { return Owner as Element; }
        }

        public IEnumerable<Element> LogicalChildren
        {
            get { return Nodes.OfType<Element>(); }
        }

        internal static void LayoutChildren(Element element, Rectangle bounds)
        {
            // Each child is laid out in the parent's whole bounds, whatever its layout, margin,
            // padding or size requests, unlike Xamarin.Forms, which measures and places children
            // by their layout.
            foreach (var child in element.LogicalChildren)
            {
                if (child is VisualElement visual)
                    visual.Layout(bounds);
                else
                    LayoutChildren(child, bounds);
            }
        }
    }

    public class VisualElement : Element
    {
        public VisualElement()
        {
            Behaviors = new ElementCollection<Behavior>(this, b => b.AttachTo(this), b => b.DetachFrom(this));
            Triggers = new ElementCollection<TriggerBase>(this, t => t.AttachTo(this));
        }

        public double Scale { get => Get(1.0); set => Set(value); }
        public double TranslationX { get => Get(0.0); set => Set(value); }
        public double TranslationY { get => Get(0.0); set => Set(value); }
        public double AnchorX { get => Get(0.5); set => Set(value); }
        public double AnchorY { get => Get(0.5); set => Set(value); }
        public double Rotation { get => Get(0.0); set => Set(value); }
        public bool IsVisible { get => Get(true); set => Set(value); }
        public bool InputTransparent { get => Get(false); set => Set(value); }
        public Color BackgroundColor { get => Get(Color.Default); set => Set(value); }
        public double WidthRequest { get => Get(-1.0); set => Set(value); }
        public double HeightRequest { get => Get(-1.0); set => Set(value); }
        public double Width { get => Get(-1.0); private set => Set(value); }
        public double Height { get => Get(-1.0); private set => Set(value); }
        public ResourceDictionary Resources { get; set; }
        public IList<Behavior> Behaviors { get; }
        public IList<TriggerBase> Triggers { get; }

        public event EventHandler SizeChanged;

        public void Layout(Rectangle bounds)
        {
            if (Width != bounds.Width || Height != bounds.Height)
            {
                Width = bounds.Width;
                Height = bounds.Height;
                SizeChanged?.Invoke(this, EventArgs.Empty);
            }
            LayoutChildren(this, bounds);
        }
    }

    public class View : VisualElement
    {
        public View()
        {
            GestureRecognizers = new ElementCollection<GestureRecognizer>(this);
        }

        public Thickness Margin { get => Get<Thickness>(); set => Set(value); }
        public LayoutOptions HorizontalOptions { get => Get(LayoutOptions.Fill); set => Set(value); }
        public LayoutOptions VerticalOptions { get => Get(LayoutOptions.Fill); set => Set(value); }
        public IList<GestureRecognizer> GestureRecognizers { get; }
    }

    public class Layout : View
    {
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }
    }

    [ContentProperty("Children")]
    public class Layout<T> : Layout where T : View
    {
        public Layout()
        {
            Children = new ElementCollection<T>(this);
        }

        public IList<T> Children { get; }
    }

    public enum StackOrientation { Vertical, Horizontal }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get => Get(StackOrientation.Vertical); set => Set(value); }
        public double Spacing { get => Get(6.0); set => Set(value); }
    }

    public class RowDefinition : BindableObject
    {
        public GridLength Height { get => Get(GridLength.Star); set => Set(value); }
    }

    public class ColumnDefinition : BindableObject
    {
        public GridLength Width { get => Get(GridLength.Star); set => Set(value); }
    }

    public class Grid : Layout<View>
    {
        public Grid()
        {
            RowDefinitions = new ElementCollection<RowDefinition>(this);
            ColumnDefinitions = new ElementCollection<ColumnDefinition>(this);
        }

        public IList<RowDefinition> RowDefinitions { get; }
        public IList<ColumnDefinition> ColumnDefinitions { get; }

        public static void SetRow(BindableObject bindable, int value) { bindable.Set(value, "Grid.Row"); }
        public static void SetColumn(BindableObject bindable, int value) { bindable.Set(value, "Grid.Column"); }
        public static void SetRowSpan(BindableObject bindable, int value) { bindable.Set(value, "Grid.RowSpan"); }
    }

    [Flags]
    public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = 15 }

    public class AbsoluteLayout : Layout<View>
    {
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) { bindable.Set(bounds, "AbsoluteLayout.LayoutBounds"); }
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) { bindable.Set(flags, "AbsoluteLayout.LayoutFlags"); }
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public View Content
        {
            get => Get<View>();
            set => SetChild(value);
        }
    }

    public class Frame : ContentView
    {
        public bool HasShadow { get => Get(true); set => Set(value); }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public View Content
        {
            get => Get<View>();
            set => SetChild(value);
        }
    }

    public class Page : VisualElement
    {
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content
        {
            get => Get<View>();
            set => SetChild(value);
        }
    }

    public enum TextAlignment { Start, Center, End }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    public enum NamedSize { Default, Micro, Small, Medium, Large }

    public class Label : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public FontAttributes FontAttributes { get => Get(FontAttributes.None); set => Set(value); }
        public TextAlignment HorizontalTextAlignment { get => Get(TextAlignment.Start); set => Set(value); }
        public TextAlignment VerticalTextAlignment { get => Get(TextAlignment.Start); set => Set(value); }
    }

    public class Entry : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public string Placeholder { get => Get<string>(); set => Set(value); }
    }

    public class BoxView : View
    {
        public Color Color { get => Get(Color.Default); set => Set(value); }
    }

    public enum Aspect { AspectFit, AspectFill, Fill }

    public class Image : View
    {
        public ImageSource Source { get => Get<ImageSource>(); set => Set(value); }
        public Aspect Aspect { get => Get(Aspect.AspectFit); set => Set(value); }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get => Get(false); set => Set(value); }
        public Color Color { get => Get(Color.Default); set => Set(value); }
    }

    public class WebView : View
    {
    }

    public class Cell : Element
    {
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        public View View
        {
            get => Get<View>();
            set => SetChild(value);
        }
    }

    public class DataTemplate
    {
        readonly Func<object> create;

        internal DataTemplate(Func<object> create)
        {
            this.create = create;
        }

        public object CreateContent()
        {
            return create();
        }
    }

    /// <summary>One cell per item of ItemsSource, made from ItemTemplate with the item as its BindingContext.</summary>
    public class ListView : View
    {
        readonly List<Cell> cells = new List<Cell>();

        public IEnumerable ItemsSource
        {
            get => Get<IEnumerable>();
            set
            {
                if (ItemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= ItemsChanged;
                Set(value);
                if (value is INotifyCollectionChanged items)
                    items.CollectionChanged += ItemsChanged;
                MakeCells();
            }
        }

        public DataTemplate ItemTemplate
        {
            get => Get<DataTemplate>();
            set
            {
                Set(value);
                MakeCells();
            }
        }

        public object Footer
        {
            get => Get<object>();
            set => SetChild(value);
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MakeCells();
        }

        void MakeCells()
        {
            lock (cells)
            {
                foreach (var cell in cells)
                    Disown(cell);
                cells.Clear();
                if (ItemTemplate == null || ItemsSource == null)
                    return;
                // All cells are made at once, and all are remade on any collection change;
                // Xamarin.Forms makes ListView cells as rows come into view.
                foreach (var item in ItemsSource.Cast<object>().ToList())
                {
                    var cell = (Cell)ItemTemplate.CreateContent();
                    cell.BindingContext = item;
                    Adopt(cell);
                    cells.Add(cell);
                }
            }
        }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    public class Application : Element
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public Page MainPage
        {
            get => Get<Page>();
            set => SetChild(value);
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        public void SendStart() { OnStart(); }
        public void SendSleep() { OnSleep(); }
        public void SendResume() { OnResume(); }
    }
}
