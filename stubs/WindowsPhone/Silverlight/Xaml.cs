// Stand-in for Silverlight's XAML parser and data binding: builds the element tree of a view from the
// subset that DESIGN.md names (elements, x:Name, x:Key, properties, events, property elements, content,
// StaticResource, Binding with Converter and TwoWay, DataTemplate).
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media", "System.Windows.Media.Imaging"
        };

        /// <summary>
        /// Reads a view embedded in the assembly, or answers null when there is none.
        /// </summary>
        internal static XElement Read(Assembly assembly, string name)
        {
            var stream = assembly.GetManifestResourceStream(name);
            return stream == null ? null : XElement.Load(stream);
        }

        internal static void Load(object component, XElement xml)
        {
            Fill(component, xml, component);
        }

        internal static object Build(XElement xml, object parent, object root)
        {
            var type = TypeOf(xml.Name);
            if (type == typeof(DataTemplate))
            {
                return new DataTemplate { Content = xml.Elements().Single(), Root = root };
            }
            var item = Activator.CreateInstance(type);
            if (parent is Panel)
            {
                ((Panel)parent).Children.Add((UIElement)item);
            }
            else if (parent is ContentControl)
            {
                ((ContentControl)parent).Content = item;
            }
            Fill(item, xml, root);
            return item;
        }

        private static Type TypeOf(XName name)
        {
            var ns = name.NamespaceName;
            var namespaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : PresentationNamespaces;
            var type = (from n in namespaces
                        from assembly in AppDomain.CurrentDomain.GetAssemblies()
                        let t = assembly.GetType(n + "." + name.LocalName)
                        where t != null
                        select t).FirstOrDefault();
            if (type == null)
            {
                throw new InvalidOperationException("Unknown XAML element " + name);
            }
            return type;
        }

        private static void Fill(object item, XElement xml, object root)
        {
            foreach (var attribute in xml.Attributes())
            {
                if (!attribute.IsNamespaceDeclaration && attribute.Name != X + "Class" && attribute.Name != X + "Key")
                {
                    Set(item, attribute.Name == X + "Name" ? "Name" : attribute.Name.LocalName, attribute.Value, root);
                }
            }
            foreach (var child in xml.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    Build(child, item, root);
                    continue;
                }
                var property = item.GetType().GetProperty(child.Name.LocalName.Substring(dot + 1));
                foreach (var value in child.Elements())
                {
                    var built = Build(value, null, root);
                    if (property.CanWrite)
                    {
                        property.SetValue(item, built);
                    }
                    else if (property.GetValue(item) is IDictionary)
                    {
                        ((IDictionary)property.GetValue(item)).Add((string)value.Attribute(X + "Key"), built);
                    }
                    else
                    {
                        ((IList)property.GetValue(item)).Add(built);
                    }
                }
            }
        }

        private static void Set(object item, string name, string value, object root)
        {
            var e = item.GetType().GetEvent(name);
            if (e != null)
            {
                var handler = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                e.AddEventHandler(item, Delegate.CreateDelegate(e.EventHandlerType, root, handler));
                return;
            }
            var property = item.GetType().GetProperty(name);
            if (value.StartsWith("{Binding"))
            {
                var binding = new Data.Binding(value, (FrameworkElement)item, property, key => Resource(item, root, key));
                ((FrameworkElement)item).Bindings.Add(binding);
                binding.Update();
            }
            else
            {
                property.SetValue(item, value.StartsWith("{StaticResource") ? Resource(item, root, value) : Coerce(value, property.PropertyType));
            }
        }

        /// <summary>
        /// Looks a "{StaticResource key}" up in the element's and its parents' resources, the view's, then the Application's.
        /// </summary>
        private static object Resource(object item, object root, string reference)
        {
            var key = reference.Trim('{', '}').Split(' ')[1];
            object found;
            for (var element = item as FrameworkElement; element != null; element = element.Parent)
            {
                if (element.Resources.TryGetValue(key, out found))
                {
                    return found;
                }
            }
            if (root is FrameworkElement && ((FrameworkElement)root).Resources.TryGetValue(key, out found))
            {
                return found;
            }
            // A key found nowhere makes the dictionary indexer throw KeyNotFoundException.
            // Silverlight's parser reports a missing StaticResource as a XamlParseException.
            return Application.Current.Resources[key];
        }

        internal static object Coerce(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return value.ToString();
            }
            // Attribute text reaches only enums and IConvertible types. A brush, color or
            // thickness written as text, which Silverlight's parser converts, makes ChangeType
            // throw InvalidCastException here.
            return type.IsEnum ? Enum.Parse(type, (string)value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace System.Windows.Data
{
    /// <summary>
    /// "{Binding Path[, Converter={StaticResource k}][, Mode=TwoWay]}" on one property of one element.
    /// </summary>
    public class Binding
    {
        private readonly FrameworkElement _target;
        private readonly PropertyInfo _property;
        private readonly string _path;
        private readonly IValueConverter _converter;
        private readonly bool _twoWay;
        private object _source;
        private bool _updating;

        internal Binding(string text, FrameworkElement target, PropertyInfo property, Func<string, object> resource)
        {
            _target = target;
            _property = property;
            foreach (var part in text.Trim('{', '}').Substring(7).Split(',').Select(p => p.Trim()))
            {
                if (part.StartsWith("Converter="))
                {
                    _converter = (IValueConverter)resource(part.Substring(10));
                }
                else if (part == "Mode=TwoWay")
                {
                    _twoWay = true;
                }
                else
                {
                    _path = part.StartsWith("Path=") ? part.Substring(5) : part;
                }
            }
        }

        internal void Update()
        {
            var source = _target.DataContext;
            if (source != _source)
            {
                if (_source is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)_source).PropertyChanged -= SourceChanged;
                }
                _source = source;
                if (source is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)source).PropertyChanged += SourceChanged;
                }
            }
            // As in Silverlight, a path the source does not have leaves the target as it is.
            var sourceProperty = source == null ? null : source.GetType().GetProperty(_path);
            // Only a single property name is looked up. A dotted path such as A.B, or the empty
            // path that a bare {Binding} leaves, finds no property and leaves the target
            // unchanged. Silverlight walks each step of a path, and binds a bare {Binding} to the
            // DataContext itself.
            if (sourceProperty == null)
            {
                return;
            }
            var value = sourceProperty.GetValue(source);
            if (_converter != null)
            {
                // The converter gets null for its parameter because this stub reads no
                // ConverterParameter from the binding text.
                value = _converter.Convert(value, _property.PropertyType, null, CultureInfo.CurrentCulture);
            }
            _updating = true;
            try
            {
                _property.SetValue(_target, XamlLoader.Coerce(value, _property.PropertyType));
            }
            finally
            {
                _updating = false;
            }
        }

        private void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _path)
            {
                Update();
            }
        }

        internal void WriteBack(string property)
        {
            if (_twoWay && !_updating && _source != null && property == _property.Name)
            {
                var sourceProperty = _source.GetType().GetProperty(_path);
                sourceProperty.SetValue(_source, XamlLoader.Coerce(_property.GetValue(_target), sourceProperty.PropertyType));
            }
        }
    }
}
