// Stand-in for Xamarin.Forms' XAML loading: builds the object tree of an embedded .xaml into its
// root, with x:Name, x:Key, x:String, the markup extensions x:Static, x:Reference, StaticResource,
// Binding and the app's own IMarkupExtension, property elements, attached and content properties,
// and strings turned into each property's type. An element or attribute it does not know fails
// the load with its name.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XamlLoader.Load(view, callingType);
            return view;
        }
    }

    sealed class XamlLoader
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string Forms = "http://xamarin.com/schemas/2014/forms";

        /// <summary>
        /// These sizes are fixed in this stub; in Xamarin.Forms named font sizes come from the
        /// platform and device.
        /// </summary>
        static readonly Dictionary<NamedSize, double> NamedSizes = new Dictionary<NamedSize, double>
        {
            { NamedSize.Default, 14 }, { NamedSize.Micro, 10 }, { NamedSize.Small, 12 }, { NamedSize.Medium, 17 }, { NamedSize.Large, 22 }
        };

        static readonly ConcurrentDictionary<Type, XElement> Xamls = new ConcurrentDictionary<Type, XElement>();

        readonly Assembly local;
        readonly Dictionary<string, object> names;
        readonly List<object> ancestors;

        XamlLoader(Assembly local, Dictionary<string, object> names, List<object> ancestors)
        {
            this.local = local;
            this.names = names;
            this.ancestors = ancestors;
        }

        internal static void Load(object root, Type type)
        {
            new XamlLoader(type.Assembly, new Dictionary<string, object>(), new List<object>()).Fill(root, Xamls.GetOrAdd(type, FindXaml));
        }

        static XElement FindXaml(Type type)
        {
            foreach (var name in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
            {
                using (var stream = type.Assembly.GetManifestResourceStream(name))
                {
                    var root = XElement.Load(stream);
                    if ((string)root.Attribute(XName.Get("Class", X)) == type.FullName)
                        return root;
                }
            }
            throw new XamlParseException("No XAML resource has x:Class " + type.FullName);
        }

        object Create(XElement element)
        {
            if (element.Name == XName.Get("String", X))
                return element.Value;
            if (element.Name == XName.Get("DataTemplate", Forms))
            {
                var content = element.Elements().Single();
                var scope = ancestors.ToList();
                return new DataTemplate(() => new XamlLoader(local, names, scope.ToList()).Create(content));
            }
            var type = ResolveType(element.Name.NamespaceName, element.Name.LocalName);
            if (!element.HasElements && element.Value.Trim().Length > 0)
                return ConvertTo(element.Value.Trim(), type);
            var created = Activator.CreateInstance(type);
            Fill(created, element);
            return created;
        }

        void Fill(object target, XElement element)
        {
            var name = element.Attribute(XName.Get("Name", X));
            if (name != null)
                lock (names)
                    names[name.Value] = target;

            ancestors.Add(target);
            foreach (var attribute in element.Attributes())
            {
                if (!attribute.IsNamespaceDeclaration && attribute.Name.NamespaceName != X)
                    SetAttribute(target, element, attribute);
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                {
                    var property = Property(target, child.Name.LocalName.Substring(dot + 1));
                    foreach (var value in child.Elements())
                        Add(target, property, Create(value), value);
                }
                else if (target is ResourceDictionary resources)
                    resources[(string)child.Attribute(XName.Get("Key", X)) ?? throw new XamlParseException("Resource " + child.Name.LocalName + " has no x:Key")] = Create(child);
                else
                {
                    var content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>() ?? throw new XamlParseException(target.GetType().Name + " takes no content (" + child.Name.LocalName + ")");
                    Add(target, Property(target, content.Name), Create(child), child);
                }
            }
            ancestors.RemoveAt(ancestors.Count - 1);
        }

        static void Add(object target, PropertyInfo property, object value, XElement element)
        {
            if (property.CanWrite && property.PropertyType.IsInstanceOfType(value))
                property.SetValue(target, value);
            else if (property.GetValue(target) is IList list)
                list.Add(value);
            else
                throw new XamlParseException("Cannot set " + element.Name.LocalName + " as " + property.Name);
        }

        void SetAttribute(object target, XElement element, XAttribute attribute)
        {
            var name = attribute.Name.LocalName;
            var value = Value(attribute.Value, element);
            var dot = name.IndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(element.GetDefaultNamespace().NamespaceName, name.Substring(0, dot));
                var setter = owner.GetMethod("Set" + name.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static) ?? throw new XamlParseException("No attached property " + name);
                setter.Invoke(null, new[] { target, ConvertTo(value, setter.GetParameters()[1].ParameterType) });
                return;
            }
            // Event attributes such as Clicked find no property and fail the load here;
            // Xamarin.Forms hooks them to the root's method of that name.
            var property = Property(target, name);
            if (value is Binding binding)
                ((BindableObject)target).SetBinding(property, binding);
            else
                property.SetValue(target, ConvertTo(value, property.PropertyType));
        }

        static PropertyInfo Property(object target, string name)
        {
            return target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance)
                ?? throw new XamlParseException("No property, bindable property, or event found for '" + name + "' on " + target.GetType().Name);
        }

        Type ResolveType(string ns, string name)
        {
            Type type = null;
            if (ns == Forms)
                type = typeof(BindableObject).Assembly.GetType("Xamarin.Forms." + name);
            else if (ns.StartsWith("clr-namespace:"))
            {
                var parts = ns.Substring("clr-namespace:".Length).Split(';');
                var assembly = parts.Length > 1 ? Assembly.Load(parts[1].Substring(parts[1].IndexOf('=') + 1)) : local;
                type = assembly.GetType(parts[0] + "." + name);
            }
            return type ?? throw new XamlParseException("Type " + name + " not found in xmlns " + ns);
        }

        object Value(string text, XElement element)
        {
            return text.StartsWith("{") && !text.StartsWith("{}") ? Markup(text, element) : text;
        }

        /// <summary>Evaluates {Name positional, Key=Value, ...}, whose values may be markup in turn.</summary>
        object Markup(string text, XElement element)
        {
            var body = text.Substring(1, text.Length - 2).Trim();
            var end = body.IndexOf(' ');
            var extension = end < 0 ? body : body.Substring(0, end);
            var positional = new List<object>();
            var named = new Dictionary<string, object>();
            foreach (var part in SplitArguments(end < 0 ? "" : body.Substring(end + 1)))
            {
                var equals = part.IndexOf('=');
                if (equals > 0 && (part.IndexOf('{') < 0 || equals < part.IndexOf('{')))
                    named[part.Substring(0, equals).Trim()] = Value(part.Substring(equals + 1).Trim(), element);
                else
                    positional.Add(Value(part, element));
            }

            var colon = extension.IndexOf(':');
            var ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(extension.Substring(0, colon));
            var name = XName.Get(extension.Substring(colon + 1), ns?.NamespaceName ?? "");
            if (name == XName.Get("Static", X))
                return StaticMember((string)positional[0], element);
            if (name == XName.Get("Reference", X))
                lock (names)
                    return names.TryGetValue((string)positional[0], out var found) ? found : throw new XamlParseException("Can not find the object referenced by `" + positional[0] + "`");
            if (name == XName.Get("StaticResource", Forms))
                return StaticResource((string)positional[0]);
            if (name == XName.Get("Binding", Forms))
            {
                // Only Path, Source, Converter and ConverterParameter are kept, so other Binding
                // arguments such as Mode or StringFormat are dropped, though Xamarin.Forms honours
                // them.
                return new Binding
                {
                    Path = (string)(positional.FirstOrDefault() ?? named.GetValueOrDefault("Path")),
                    Source = named.GetValueOrDefault("Source"),
                    Converter = (IValueConverter)named.GetValueOrDefault("Converter"),
                    ConverterParameter = named.GetValueOrDefault("ConverterParameter")
                };
            }

            var markup = (IMarkupExtension)Activator.CreateInstance(ResolveExtension(name));
            if (positional.Count > 0)
                Property(markup, markup.GetType().GetCustomAttribute<ContentPropertyAttribute>().Name).SetValue(markup, positional[0]);
            foreach (var pair in named)
                Property(markup, pair.Key).SetValue(markup, pair.Value);
            // Extensions get a null service provider here, unlike Xamarin.Forms, which passes one
            // that offers the target and the XAML context.
            return markup.ProvideValue(null);
        }

        Type ResolveExtension(XName name)
        {
            try
            {
                return ResolveType(name.NamespaceName, name.LocalName + "Extension");
            }
            catch (XamlParseException)
            {
                return ResolveType(name.NamespaceName, name.LocalName);
            }
        }

        static IEnumerable<string> SplitArguments(string text)
        {
            var depth = 0;
            var part = new StringBuilder();
            foreach (var c in text)
            {
                if (c == ',' && depth == 0)
                {
                    yield return part.ToString().Trim();
                    part.Clear();
                    continue;
                }
                depth += c == '{' ? 1 : c == '}' ? -1 : 0;
                part.Append(c);
            }
            if (part.ToString().Trim().Length > 0)
                yield return part.ToString().Trim();
        }

        object StaticMember(string text, XElement element)
        {
            var colon = text.IndexOf(':');
            var ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(text.Substring(0, colon));
            var dot = text.LastIndexOf('.');
            var type = ResolveType(ns.NamespaceName, text.Substring(colon + 1, dot - colon - 1));
            var member = text.Substring(dot + 1);
            var field = type.GetField(member, BindingFlags.Public | BindingFlags.Static);
            if (field != null)
                return field.GetValue(null);
            var property = type.GetProperty(member, BindingFlags.Public | BindingFlags.Static) ?? throw new XamlParseException("No static member " + text);
            return property.GetValue(null);
        }

        object StaticResource(string key)
        {
            for (var i = ancestors.Count - 1; i >= 0; i--)
            {
                var resources = ancestors[i] as ResourceDictionary ?? (ancestors[i] as VisualElement)?.Resources ?? (ancestors[i] as Application)?.Resources;
                if (resources != null && resources.TryGetValue(key, out var value))
                    return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var global))
                return global;
            throw new XamlParseException("StaticResource not found for key " + key);
        }

        /// <summary>Turns a value into the type of the property it is set on, parsing strings as XAML does.</summary>
        internal static object ConvertTo(object value, Type type)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (!(value is string text))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            var invariant = CultureInfo.InvariantCulture;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            // Any double property takes a named size here, so Medium gives 17 on any such
            // property; in Xamarin.Forms only font-size properties convert names this way.
            if (type == typeof(double) && !double.TryParse(text, NumberStyles.Float, invariant, out _))
                return NamedSizes[Enum.Parse<NamedSize>(text)];
            if (type.IsPrimitive)
                return Convert.ChangeType(text, type, invariant);
            if (type == typeof(Color) && text.StartsWith("#"))
                return Color.FromHex(text);
            if (type == typeof(Color) || type == typeof(LayoutOptions))
                return type.GetField(text, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) ?? throw new XamlParseException("Cannot convert \"" + text + "\" into " + type.Name);
            if (type == typeof(GridLength))
            {
                if (text == "Auto")
                    return GridLength.Auto;
                if (text.EndsWith("*"))
                    return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), invariant), GridUnitType.Star);
                return new GridLength(double.Parse(text, invariant));
            }
            var numbers = text.Split(',').Select(n => double.Parse(n, invariant)).ToArray();
            if (type == typeof(Rectangle) && numbers.Length == 4)
                return new Rectangle(numbers[0], numbers[1], numbers[2], numbers[3]);
            if (type == typeof(Thickness))
            {
                switch (numbers.Length)
                {
                    case 1: return new Thickness(numbers[0]);
                    case 2: return new Thickness(numbers[0], numbers[1]);
                    case 4: return new Thickness(numbers[0], numbers[1], numbers[2], numbers[3]);
                }
            }
            throw new XamlParseException("Cannot convert \"" + text + "\" into " + type.Name);
        }
    }
}
