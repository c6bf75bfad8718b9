// Stand-in for Xamarin.Forms (no registry here serves it): BindableObject keeps its values and
// raises PropertyChanged, its BindingContext flows down the tree, and its bindings re-apply when
// their source changes. Only the members that DRARERIA uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null)
        {
            // declaringType is ignored here, whereas Xamarin.Forms keeps it as the property's
            // DeclaringType. Values are stored under PropertyName alone, so two properties with
            // one name share a value.
            return new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DefaultValue = defaultValue };
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly List<BindingExpression> bindings = new List<BindingExpression>();
        readonly List<BindableObject> nodes = new List<BindableObject>();
        object bindingContext;
        bool bindingContextSet;

        public event PropertyChangedEventHandler PropertyChanged;

        internal BindableObject Owner { get; private set; }

        public object GetValue(BindableProperty property)
        {
            lock (values)
                return values.TryGetValue(property.PropertyName, out var value) ? value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            // This stub has no type check; Xamarin.Forms throws ArgumentException for a value that
            // the property's return type cannot take.
            Set(value, property.PropertyName);
        }

        protected T Get<T>(T defaultValue = default, [CallerMemberName] string name = null)
        {
            lock (values)
                return values.TryGetValue(name, out var value) ? (T)value : defaultValue;
        }

        protected internal void Set(object value, [CallerMemberName] string name = null)
        {
            lock (values)
            {
                if (values.TryGetValue(name, out var old) && Equals(old, value))
                    return;
                values[name] = value;
            }
            OnPropertyChanged(name);
        }

        /// <summary>Sets a property that holds a child: the old child leaves the tree, the new one joins it.</summary>
        internal void SetChild(object value, [CallerMemberName] string name = null)
        {
            Disown(Get<object>(null, name) as BindableObject);
            Set(value, name);
            Adopt(value as BindableObject);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public object BindingContext
        {
            get { return bindingContext; }
            set
            {
                bindingContextSet = true;
                ApplyContext(value);
            }
        }

        void Inherit(object context)
        {
            if (!bindingContextSet)
                ApplyContext(context);
        }

        void ApplyContext(object context)
        {
            bindingContext = context;
            BindingExpression[] current;
            lock (bindings)
                current = bindings.ToArray();
            foreach (var binding in current)
                binding.Apply();
            foreach (var node in Nodes)
                node.Inherit(context);
            OnPropertyChanged(nameof(BindingContext));
        }

        internal BindableObject[] Nodes
        {
            get { lock (nodes) return nodes.ToArray(); }
        }

        internal void Adopt(BindableObject node)
        {
            if (node == null)
                return;
            lock (nodes)
                nodes.Add(node);
            node.Owner = this;
            node.Inherit(bindingContext);
        }

        internal void Disown(BindableObject node)
        {
            if (node == null)
                return;
            lock (nodes)
                nodes.Remove(node);
            if (node.Owner == this)
                node.Owner = null;
        }

        internal void SetBinding(PropertyInfo property, Binding binding)
        {
            var expression = new BindingExpression(this, property, binding);
            lock (bindings)
                bindings.Add(expression);
            expression.Apply();
        }
    }

    public class Binding
    {
        public string Path { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>Sets a target property from its source, and again each time the source raises PropertyChanged for the path.</summary>
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly PropertyInfo property;
        readonly Binding binding;
        INotifyPropertyChanged observed;

        public BindingExpression(BindableObject target, PropertyInfo property, Binding binding)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
        }

        public void Apply()
        {
            var source = binding.Source ?? target.BindingContext;
            Observe(source as INotifyPropertyChanged);
            if (source == null)
                return;

            var value = source;
            if (!string.IsNullOrEmpty(binding.Path) && binding.Path != ".")
            {
                // A dotted or indexed path names no single property and fails here; Xamarin.Forms
                // walks such paths step by step.
                var sourceProperty = source.GetType().GetProperty(binding.Path);
                if (sourceProperty == null)
                {
                    Console.WriteLine($"Binding: '{binding.Path}' property not found on '{source}', target property: '{target.GetType().FullName}.{property.Name}'");
                    return;
                }
                value = sourceProperty.GetValue(source);
            }
            if (binding.Converter != null)
                value = binding.Converter.Convert(value, property.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            // This stub only writes from source to target; Xamarin.Forms also writes target
            // changes back for two-way bindings, such as the default binding of Entry.Text.
            property.SetValue(target, XamlLoader.ConvertTo(value, property.PropertyType));
        }

        void Observe(INotifyPropertyChanged source)
        {
            lock (this)
            {
                if (observed == source)
                    return;
                if (observed != null)
                    observed.PropertyChanged -= SourceChanged;
                observed = source;
                if (source != null)
                    source.PropertyChanged += SourceChanged;
            }
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == binding.Path)
                Apply();
        }
    }

    /// <summary>A list whose items join the tree of its owner (binding context and parent) as they are added.</summary>
    public class ElementCollection<T> : ObservableCollection<T>
    {
        readonly BindableObject owner;
        readonly Action<T> added;
        readonly Action<T> removed;

        internal ElementCollection(BindableObject owner, Action<T> added = null, Action<T> removed = null)
        {
            this.owner = owner;
            this.added = added;
            this.removed = removed;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item as BindableObject);
            added?.Invoke(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            owner.Disown(item as BindableObject);
            removed?.Invoke(item);
        }
    }
}
