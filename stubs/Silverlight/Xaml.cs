// Stand-in for Silverlight's XAML reader: builds elements from the XAML embedded in a component's assembly.
namespace System.Windows
{
    using System.Collections;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Controls;
    using System.Xml.Linq;

    internal static class Xaml
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static void Load(object component, Assembly assembly, string path)
        {
            Build(Read(assembly, path), assembly, component, null, component);
        }

        // The template of the style for the key type in Themes/generic.xaml, built for the control.
        internal static FrameworkElement Template(Control control, Type key)
        {
            XElement style = Read(key.Assembly, "Themes/generic.xaml").Descendants()
                .First(e => e.Name.LocalName == "Style" && TypeOf(e, e.Attribute("TargetType").Value, key.Assembly) == key);
            XElement root = style.Descendants().First(e => e.Name.LocalName == "ControlTemplate").Elements().First();
            return (FrameworkElement)Build(root, key.Assembly, control, control, null);
        }

        private static XElement Read(Assembly assembly, string path)
        {
            return XElement.Load(assembly.GetManifestResourceStream(assembly.GetName().Name + "." + path.Replace('/', '.')));
        }

        // A prefixed type name such as "local:DataGrid", as written in an attribute.
        private static Type TypeOf(XElement element, string name, Assembly assembly)
        {
            int colon = name.IndexOf(':');
            XNamespace ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(name.Substring(0, colon));
            return TypeOf(ns + name.Substring(colon + 1), assembly);
        }

        private static Type TypeOf(XName name, Assembly assembly)
        {
            if (!name.NamespaceName.StartsWith("clr-namespace:"))
            {
                Assembly windows = typeof(Application).Assembly;
                // Elements in the default XAML namespace are looked up only in System.Windows and
                // System.Windows.Controls of this assembly, so most Silverlight element types give
                // null here.
                return windows.GetType("System.Windows." + name.LocalName) ?? windows.GetType("System.Windows.Controls." + name.LocalName);
            }
            string[] parts = name.NamespaceName.Substring(14).Split(";assembly=");
            return (parts.Length > 1 ? Assembly.Load(parts[1]) : assembly).GetType(parts[0] + "." + name.LocalName);
        }

        private static object Build(XElement element, Assembly assembly, object root, DependencyObject templatedParent, object target)
        {
            target = target ?? Activator.CreateInstance(TypeOf(element.Name, assembly));
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class"))
            {
                string name = attribute.Name.LocalName, value = attribute.Value;
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)root).Names[value] = target;
                }
                else if (type.GetEvent(name) is EventInfo handler)
                {
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, value));
                }
                else if (value.StartsWith("{TemplateBinding "))
                {
                    // Only TemplateBinding is recognised as markup here; other extensions, such as
                    // Binding or StaticResource, fall through to the plain conversion below.
                    PropertyInfo source = templatedParent.GetType().GetProperty(value.Substring(17).TrimEnd('}'));
                    Action update = () => type.GetProperty(name).SetValue(target, source.GetValue(templatedParent));
                    update();
                    templatedParent.Changed += changed => { if (changed == source.Name) update(); };
                }
                else
                {
                    PropertyInfo property = type.GetProperty(name);
                    // Attribute text goes through Convert.ChangeType only, so values that
                    // Silverlight's XAML parser reads with type converters, such as enums, brushes
                    // or thicknesses, throw here.
                    property.SetValue(target, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }

            foreach (XElement child in element.Elements())
            {
                string[] owner = child.Name.LocalName.Split('.');
                if (owner.Length > 1)
                {
                    foreach (XElement value in child.Elements())
                        type.GetProperty(owner[1]).SetValue(target, Build(value, assembly, root, templatedParent, null));
                }
                else if (type.GetProperty("Content") is PropertyInfo content)
                {
                    content.SetValue(target, Build(child, assembly, root, templatedParent, null));
                }
                else
                {
                    ((IList)type.GetProperty("Children").GetValue(target)).Add(Build(child, assembly, root, templatedParent, null));
                }
            }

            return target;
        }
    }
}
