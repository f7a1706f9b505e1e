// Stand-in of the Silverlight XAML reader: builds the object tree of an embedded XAML file on its
// component (page or App), wiring its event handlers to the component's methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }
    }
}

namespace WindowsPhone
{
    internal class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly string[] DefaultNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media",
            "System.Windows.Media.Imaging", "System.Windows.Shapes", "System.Windows.Documents"
        };
        private static readonly string[] ContentProperties = { "Children", "Items", "Content", "Buttons", "Child", "UriMappings" };
        private static readonly Dictionary<string, Type> pages = new Dictionary<string, Type>();

        private readonly object component;
        private readonly Dictionary<string, object> names;
        private readonly object data;

        private XamlLoader(object component, Dictionary<string, object> names, object data)
        {
            this.component = component;
            this.names = names;
            this.data = data;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string text = resourceLocator.OriginalString;
            int split = text.IndexOf(";component/", StringComparison.Ordinal);
            string assemblyName = text.Substring(1, split - 1);
            string path = text.Substring(split + ";component/".Length);
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == assemblyName);
            var names = new Dictionary<string, object>();
            new XamlLoader(component, names, null).Build(Read(assembly, path).Root, component);
            var element = component as FrameworkElement;
            if (element != null)
            {
                element.NameScope = names;
            }
        }

        // The page class whose XAML stands at this path of the app ("/Pets/About.xaml"), or null.
        public static Type FindPage(Assembly assembly, string path)
        {
            path = path.TrimStart('/');
            Type page;
            if (!pages.TryGetValue(path, out page))
            {
                XDocument doc = assembly.GetManifestResourceNames().Contains(path) ? Read(assembly, path) : null;
                string className = doc == null ? null : (string)doc.Root.Attribute(X + "Class");
                page = className == null ? null : assembly.GetType(className);
                pages[path] = page;
            }
            return page;
        }

        public static FrameworkElement LoadTemplate(DataTemplate template, object item)
        {
            return (FrameworkElement)new XamlLoader(template.Component, new Dictionary<string, object>(), item).Build(template.Xaml, null);
        }

        private static XDocument Read(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    throw new XamlParseException("no XAML embedded at " + path);
                }
                return XDocument.Load(stream);
            }
        }

        private object Build(XElement element, object instance)
        {
            Type type = instance != null ? instance.GetType() : Resolve(element.Name);
            string name = (string)element.Attribute(X + "Name");
            if (instance == null)
            {
                if (type == typeof(string))
                {
                    return element.Value;
                }
                if (type == typeof(DataTemplate))
                {
                    return new DataTemplate { Xaml = element.Elements().FirstOrDefault(), Component = component };
                }
                if (type == null && name != null)
                {
                    throw new XamlParseException("the stand-in has no type " + element.Name);
                }
                instance = type == null ? new Placeholder() : Activator.CreateInstance(type);
                type = instance.GetType();
            }

            var events = new List<XAttribute>();
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    continue;
                }
                if (attribute.Name == X + "Name")
                {
                    names[attribute.Value] = instance;
                    var named = instance as FrameworkElement;
                    if (named != null)
                    {
                        named.Name = attribute.Value;
                    }
                    continue;
                }
                string local = attribute.Name.LocalName;
                // Attached properties such as Grid.Row, and attributes in other namespaces, are
                // skipped silently here, unlike Silverlight, which applies them.
                if (attribute.Name.Namespace != XNamespace.None || local.Contains('.'))
                {
                    continue;
                }
                if (type.GetEvent(local) != null)
                {
                    events.Add(attribute);
                    continue;
                }
                PropertyInfo property = type.GetProperty(local);
                // An unknown attribute is ignored unless its value names a handler on the
                // component, where Silverlight raises XamlParseException for any attribute it
                // can't set.
                if (property == null || !property.CanWrite)
                {
                    if (Handlers(attribute.Value).Any())
                    {
                        throw new XamlParseException(type.Name + " has no event " + local + " for " + attribute.Value);
                    }
                    continue;
                }
                object value;
                if (TryValue(attribute.Value, property.PropertyType, out value))
                {
                    property.SetValue(instance, value);
                }
            }

            foreach (XElement child in element.Elements())
            {
                string local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot > 0)
                {
                    PropertyElement(instance, child, Resolve(child.Name.Namespace + local.Substring(0, dot)), local.Substring(dot + 1));
                }
                else
                {
                    AddContent(instance, child, Build(child, null));
                }
            }

            foreach (XAttribute attribute in events)
            {
                Wire(instance, type.GetEvent(attribute.Name.LocalName), attribute.Value);
            }
            return instance;
        }

        private void PropertyElement(object instance, XElement element, Type owner, string name)
        {
            if (owner == null)
            {
                return;
            }
            if (!owner.IsInstanceOfType(instance))
            {
                MethodInfo setter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
                XElement first = element.Elements().FirstOrDefault();
                if (setter != null && first != null)
                {
                    setter.Invoke(null, new[] { instance, Adopt(instance, Build(first, null)) });
                }
                return;
            }
            PropertyInfo property = instance.GetType().GetProperty(name);
            if (property == null)
            {
                return;
            }
            object current = property.GetValue(instance);
            foreach (XElement child in element.Elements())
            {
                object value = Build(child, null);
                if (current is ResourceDictionary)
                {
                    ((ResourceDictionary)current)[(string)child.Attribute(X + "Key")] = value;
                }
                else if (current is IList && !property.CanWrite)
                {
                    ((IList)current).Add(Adopt(instance, value));
                }
                else
                {
                    property.SetValue(instance, Adopt(instance, value));
                }
            }
        }

        private void AddContent(object instance, XElement element, object value)
        {
            var dictionary = instance as ResourceDictionary;
            if (dictionary != null)
            {
                dictionary[(string)element.Attribute(X + "Key")] = value;
                return;
            }
            // Content goes to the first of these fixed property names that the instance has, not
            // to the property a ContentPropertyAttribute names, and with none of them the child is
            // dropped.
            foreach (string name in ContentProperties)
            {
                PropertyInfo property = instance.GetType().GetProperty(name);
                if (property == null)
                {
                    continue;
                }
                object current = property.GetValue(instance);
                if (current is IList && !property.CanWrite)
                {
                    ((IList)current).Add(Adopt(instance, value));
                }
                else
                {
                    property.SetValue(instance, Adopt(instance, value));
                }
                return;
            }
        }

        private static object Adopt(object parent, object child)
        {
            var element = child as FrameworkElement;
            if (element != null && parent is DependencyObject)
            {
                element.Parent = (DependencyObject)parent;
            }
            return child;
        }

        private IEnumerable<MethodInfo> Handlers(string name)
        {
            for (Type t = component.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length == 2)
                    {
                        yield return method;
                    }
                }
            }
        }

        // The handler is the component's method of that name whose parameters take the event's.
        private void Wire(object instance, EventInfo e, string name)
        {
            ParameterInfo[] wanted = e.EventHandlerType.GetMethod("Invoke").GetParameters();
            MethodInfo handler = Handlers(name).FirstOrDefault(m =>
                m.GetParameters().Select((p, i) => p.ParameterType.IsAssignableFrom(wanted[i].ParameterType)).All(ok => ok));
            if (handler == null)
            {
                throw new XamlParseException(component.GetType().Name + " has no handler " + name + " for " + e.Name);
            }
            e.AddEventHandler(instance, Delegate.CreateDelegate(e.EventHandlerType, component, handler));
        }

        private bool TryValue(string text, Type type, out object value)
        {
            value = null;
            if (text.StartsWith("{"))
            {
                string[] parts = text.Trim('{', '}').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && parts[0] == "StaticResource")
                {
                    // Only the application's resources are searched, not those of the page or its
                    // elements, and a missing key leaves the property unset, where Silverlight
                    // throws XamlParseException.
                    if (Application.Current == null || !Application.Current.Resources.Contains(parts[1]))
                    {
                        return false;
                    }
                    value = Application.Current.Resources[parts[1]];
                    return type.IsInstanceOfType(value);
                }
                // Only the plain form {Binding Property} against a template item works, and Path=,
                // Mode=, converters and page-level bindings (data is null outside a template)
                // leave the target unset.
                if (parts.Length == 2 && parts[0] == "Binding" && data != null)
                {
                    PropertyInfo source = data.GetType().GetProperty(parts[1]);
                    object bound;
                    try
                    {
                        bound = source == null ? null : source.GetValue(data);
                    }
                    catch (TargetInvocationException)
                    {
                        // As in Silverlight, a getter that throws leaves the target unset.
                        return false;
                    }
                    if (bound == null || type.IsInstanceOfType(bound))
                    {
                        value = bound;
                        return !type.IsValueType;
                    }
                    return TryValue(bound.ToString(), type, out value);
                }
                // Any other markup extension, such as {x:Null} or TemplateBinding, leaves the
                // property unset rather than applying it.
                return false;
            }

            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string) || target == typeof(object))
            {
                value = text;
            }
            else if (target == typeof(bool))
            {
                // An invalid value throws FormatException here rather than XamlParseException.
                value = bool.Parse(text);
            }
            else if (target == typeof(int) || target == typeof(double))
            {
                double number;
                if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
                {
                    return false;
                }
                value = Convert.ChangeType(number, target);
            }
            else if (target == typeof(DateTime))
            {
                value = DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (target.IsEnum)
            {
                value = Enum.Parse(target, text, true);
            }
            else if (target == typeof(Uri))
            {
                value = new Uri(text, UriKind.RelativeOrAbsolute);
            }
            else if (target.IsAssignableFrom(typeof(BitmapImage)))
            {
                value = new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            }
            else if (target.IsAssignableFrom(typeof(SolidColorBrush)))
            {
                value = new SolidColorBrush(Colors.Parse(text));
            }
            else if (target == typeof(Color))
            {
                value = Colors.Parse(text);
            }
            else
            {
                // Types with no branch here, such as Thickness or GridLength, are left unset,
                // where Silverlight converts them from text.
                return false;
            }
            return true;
        }

        private static Type Resolve(XName name)
        {
            string ns = name.NamespaceName;
            IEnumerable<string> candidates;
            if (ns == Presentation)
            {
                candidates = DefaultNamespaces.Select(n => n + "." + name.LocalName);
            }
            else if (ns.StartsWith("clr-namespace:"))
            {
                candidates = new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName };
            }
            else
            {
                // Other XML namespaces, such as those a toolkit maps by URI, resolve to nothing,
                // so their elements become placeholders, or throw if named.
                return null;
            }
            foreach (string fullName in candidates)
            {
                Type found = typeof(XamlLoader).Assembly.GetType(fullName) ?? typeof(object).Assembly.GetType(fullName);
                if (found == null)
                {
                    found = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // An unnamed element that the stand-in lacks (RowDefinition, InputScope…): its children
        // still load.
        private class Placeholder : Panel
        {
        }
    }
}
