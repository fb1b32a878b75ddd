// Stand-in for Silverlight 5's XAML parser (System.Windows.Markup): builds the element tree of
// a .xaml that is embedded in an assembly, so that the generated InitializeComponent and
// FindName work. Known element types are created and their plain attributes set; an element
// type the stand-in lacks becomes a placeholder FrameworkElement; {Binding} becomes a binding (its
// Converter a {StaticResource}); other markup extensions (StaticResource, TemplateBinding) are kept as text, not evaluated; templates keep their XAML
// (a HierarchicalDataTemplate its ItemsSource binding) and build a new tree each time they are applied.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    public static class XamlReader
    {
        public static object Load(string xaml)
        {
            var names = new Dictionary<string, object>();
            object result = XamlLoader.Create(XElement.Parse(xaml), Assembly.GetCallingAssembly(), names);
            var root = result as FrameworkElement;
            if (root != null)
                root.NameScope = names;
            return result;
        }
    }

    internal static class XamlLoader
    {
        private const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly Dictionary<Assembly, ResourceDictionary> genericThemes = new Dictionary<Assembly, ResourceDictionary>();

        private sealed class Context
        {
            internal Assembly Assembly;
            internal Dictionary<string, object> Names;
            internal List<Storyboard> Storyboards = new List<Storyboard>();
            internal List<Tuple<object, EventInfo, string>> Handlers = new List<Tuple<object, EventInfo, string>>();
            internal List<Tuple<object, PropertyInfo, string>> TemplateBindings;
            internal object Root;
            internal List<ResourceDictionary> Resources = new List<ResourceDictionary>();
        }

        /// <summary>The resource dictionary of an assembly's Themes/generic.xaml, null when it has none.</summary>
        internal static ResourceDictionary GenericTheme(Assembly assembly)
        {
            lock (genericThemes)
            {
                ResourceDictionary result;
                if (genericThemes.TryGetValue(assembly, out result))
                    return result;
                string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.Replace('\\', '/').EndsWith("themes/generic.xaml", StringComparison.OrdinalIgnoreCase));
                if (name != null)
                    using (var stream = assembly.GetManifestResourceStream(name))
                        result = Create(XElement.Load(stream), assembly, new Dictionary<string, object>()) as ResourceDictionary;
                genericThemes[assembly] = result;
                return result;
            }
        }

        /// <summary>The XAML resource that a pack URI names.</summary>
        internal static XElement Find(Uri uri, out Assembly assembly)
        {
            string path = Application.ResolveResource(uri, out assembly);
            if (assembly == null)
                return null;
            string[] names = assembly.GetManifestResourceNames();
            string name = names.FirstOrDefault(n => string.Equals(n.Replace('\\', '/'), path, StringComparison.OrdinalIgnoreCase));
            if (name == null)
                return null;
            using (var stream = assembly.GetManifestResourceStream(name))
                return XElement.Load(stream);
        }

        internal static void LoadComponent(object component, XElement root, Assembly assembly)
        {
            var context = new Context { Assembly = assembly, Names = new Dictionary<string, object>(), Root = component };
            Populate(component, root, context);
            var element = component as FrameworkElement;
            if (element != null)
                element.NameScope = context.Names;
            Finish(component, context);
        }

        internal static DependencyObject Create(XElement element, Assembly assembly, Dictionary<string, object> names, List<Tuple<object, PropertyInfo, string>> templateBindings = null, object owner = null)
        {
            var context = new Context { Assembly = assembly, Names = names, TemplateBindings = templateBindings, Root = owner };
            object result = Create(element, context);
            Finish(result, context);
            return result as DependencyObject;
        }

        /// <summary>Storyboards find their targets from the root; an event named in XAML is
        /// handled by the method of that name on the root (a template's: on the root of the XAML it is in).</summary>
        private static void Finish(object root, Context context)
        {
            foreach (var storyboard in context.Storyboards)
                storyboard.NameScopeOwner = root as FrameworkElement;
            object owner = context.Root ?? root;
            foreach (var item in context.Handlers)
            {
                int count = item.Item2.EventHandlerType.GetMethod("Invoke").GetParameters().Length;
                var method = owner.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == item.Item3 && m.GetParameters().Length == count);
                if (method != null)
                    item.Item2.AddEventHandler(item.Item1, Delegate.CreateDelegate(item.Item2.EventHandlerType, owner, method));
            }
            (root as FrameworkElement)?.RefreshTreeBindings();
        }

        private static object Create(XElement element, Context context)
        {
            Type type = ResolveType(element, element.Name);
            object result;
            if (type != null && typeof(FrameworkTemplate).IsAssignableFrom(type))
            {
                var template = (FrameworkTemplate)Activator.CreateInstance(type);
                string items = (string)element.Attribute("ItemsSource");
                if (items != null && template is HierarchicalDataTemplate)
                    ((HierarchicalDataTemplate)template).ItemsSource = ParseBinding(items, context);
                template.Content = element.Elements().FirstOrDefault();
                template.Assembly = context.Assembly;
                template.Owner = context.Root;
                string target = (string)element.Attribute("TargetType");
                if (target != null && template is ControlTemplate)
                    ((ControlTemplate)template).TargetType = ResolveTypeName(element, target);
                return template;
            }
            if (type == null || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                result = new FrameworkElement();
            else
                result = Activator.CreateInstance(type);
            if (result is Storyboard)
                context.Storyboards.Add((Storyboard)result);
            Populate(result, element, context);
            return result;
        }

        private static void Populate(object target, XElement element, Context context)
        {
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name.NamespaceName == "http://schemas.openxmlformats.org/markup-compatibility/2006"
                    || attribute.Name.NamespaceName.StartsWith("http://schemas.microsoft.com/expression"))
                    continue;
                if (attribute.Name.NamespaceName == XamlNs)
                {
                    if (attribute.Name.LocalName == "Name")
                        Register(target, attribute.Value, context);
                    continue;
                }
                if (attribute.Name.LocalName == "Name")
                    Register(target, attribute.Value, context);
                else
                    SetMember(target, element, attribute.Name.LocalName, attribute.Value, context);
            }
            foreach (var child in element.Elements())
            {
                string local = child.Name.LocalName;
                if (local.Contains("."))
                {
                    string member = local.Substring(local.IndexOf('.') + 1);
                    var sources = child.Elements().ToList();
                    var values = sources.Select(e => Create(e, context)).ToList();
                    if (member == "VisualStateGroups")
                        foreach (var group in values)
                            VisualStateManager.GetVisualStateGroups((FrameworkElement)target).Add(group);
                    else if (!AddTo(GetMember(target, member), values, sources) && values.Count == 1)
                        // an attached property (toolkit:ContextMenuService.ContextMenu) keeps its owner's name
                        SetMember(target, element, target.GetType().GetProperty(member) == null ? local : member, values[0], context);
                    if (member == "Resources")
                        context.Resources.Add(GetMember(target, member) as ResourceDictionary);
                }
                else
                    AddContent(target, Create(child, context), child);
            }
            if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value))
                AddContent(target, element.Value.Trim(), element);
        }

        private static void Register(object target, string name, Context context)
        {
            context.Names[name] = target;
            var property = target.GetType().GetProperty("Name");
            if (property != null && property.PropertyType == typeof(string) && property.CanWrite)
                property.SetValue(target, name);
        }

        private static object GetMember(object target, string name)
        {
            var property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            return property == null ? null : property.GetValue(target);
        }

        private static bool AddTo(object collection, List<object> values, List<XElement> sources)
        {
            var dictionary = collection as ResourceDictionary;
            if (dictionary != null)
            {
                for (int i = 0; i < values.Count; i++)
                    AddResource(dictionary, values[i], sources[i]);
                return true;
            }
            var list = collection as IList;
            if (list == null || collection is string)
                return false;
            foreach (var value in values)
                list.Add(value);
            return true;
        }

        private static void AddResource(ResourceDictionary dictionary, object value, XElement source)
        {
            string key = (string)source.Attribute(XName.Get("Key", XamlNs)) ?? (string)source.Attribute(XName.Get("Name", XamlNs));
            if (value is ResourceDictionary && key == null)
            {
                dictionary.MergedDictionaries.Add((ResourceDictionary)value);
                return;
            }
            object styleKey = value is Style ? (object)((Style)value).TargetType : null;
            dictionary[key ?? styleKey ?? Guid.NewGuid().ToString()] = value;
        }

        private static void AddContent(object target, object content, XElement source)
        {
            var dictionary = target as ResourceDictionary;
            if (dictionary != null)
            {
                AddResource(dictionary, content, source);
                return;
            }
            if (target is Panel && content is UIElement) ((Panel)target).Children.Add((UIElement)content);
            else if (target is UserControl && content is UIElement) ((UserControl)target).Content = (UIElement)content;
            else if (target is ContentControl) ((ContentControl)target).Content = content;
            else if (target is ItemsControl) ((ItemsControl)target).Items.Add(content);
            else if (target is Border && content is UIElement) ((Border)target).Child = (UIElement)content;
            else if (target is Controls.Primitives.Popup && content is UIElement) ((Controls.Primitives.Popup)target).Child = (UIElement)content;
            else if (target is TextBlock && content is string) ((TextBlock)target).Text = (string)content;
            else if (target is TextBox && content is string) ((TextBox)target).Text = (string)content;
            else if (target is Storyboard && content is Timeline) ((Storyboard)target).Children.Add((Timeline)content);
            else if (target is VisualStateGroup && content is VisualState) ((VisualStateGroup)target).States.Add(content);
            else if (target is VisualState && content is Storyboard) ((VisualState)target).Storyboard = (Storyboard)content;
            else if (target is Style && content is SetterBase) ((Style)target).Setters.Add((SetterBase)content);
            else if (target is TransformGroup && content is Transform) ((TransformGroup)target).Children.Add((Transform)content);
            else if (target is GeometryGroup && content is Geometry) ((GeometryGroup)target).Children.Add((Geometry)content);
            else if (target is Setter) ((Setter)target).Value = content;
        }

        private static void SetMember(object target, XElement element, string name, object value, Context context)
        {
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                Type owner = ResolveType(element, element.GetDefaultNamespace() + name.Substring(0, dot));
                var field = owner == null ? null : owner.GetField(name.Substring(dot + 1) + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                var dp = field == null ? null : field.GetValue(null) as DependencyProperty;
                object converted;
                if (dp != null && target is DependencyObject && TryConvert(value, dp.PropertyType, element, out converted))
                    ((DependencyObject)target).SetValue(dp, converted);
                return;
            }
            if (target is Setter && name == "Property")
            {
                ((Setter)target).PropertyName = (string)value;
                return;
            }
            if (target is Style && name == "TargetType")
            {
                ((Style)target).TargetType = ResolveTypeName(element, (string)value);
                ((Style)target).TargetTypeName = (string)value;
                return;
            }
            if (target is Timeline && (name == "TargetName" || name == "TargetProperty"))
            {
                if (name == "TargetName")
                    Storyboard.SetTargetName((Timeline)target, (string)value);
                else
                    Storyboard.SetTargetProperty((Timeline)target, new PropertyPath((string)value));
                return;
            }
            var property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            var text = value as string;
            if (property != null && property.CanWrite && context.TemplateBindings != null && text != null && text.StartsWith("{TemplateBinding "))
            {
                context.TemplateBindings.Add(Tuple.Create(target, property, text.Substring(17).TrimEnd('}').Trim()));
                return;
            }
            if (text != null && text.StartsWith("{Binding") && target is DependencyObject)
            {
                var field = target.GetType().GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                if (field != null && field.GetValue(null) is DependencyProperty)
                    ((DependencyObject)target).SetBinding((DependencyProperty)field.GetValue(null), ParseBinding(text, context));
                return;
            }
            if (property != null && property.CanWrite)
            {
                object converted;
                if (TryConvert(value, property.PropertyType, element, out converted))
                    property.SetValue(target, converted);
                return;
            }
            var @event = target.GetType().GetEvent(name);
            if (@event != null && value is string)
                context.Handlers.Add(Tuple.Create(target, @event, (string)value));
        }


        /// <summary>"{Binding Path, Mode=TwoWay, ElementName=x, Converter={StaticResource k}, ConverterParameter=p}"; the
        /// converter is the resource of that key in the resources this XAML has set so far.</summary>
        private static System.Windows.Data.Binding ParseBinding(string text, Context context)
        {
            var binding = new System.Windows.Data.Binding();
            foreach (var part in text.Substring(8).TrimEnd('}').Split(','))
            {
                string[] pair = part.Split(new[] { '=' }, 2);
                string key = pair.Length == 2 ? pair[0].Trim() : "Path", value = pair[pair.Length - 1].Trim();
                if (key == "Path" && value.Length > 0) binding.Path = new PropertyPath(value);
                else if (key == "Mode") binding.Mode = (System.Windows.Data.BindingMode)Enum.Parse(typeof(System.Windows.Data.BindingMode), value);
                else if (key == "ElementName") binding.ElementName = value;
                else if (key == "ConverterParameter") binding.ConverterParameter = value;
                else if (key == "Converter" && value.StartsWith("{StaticResource "))
                {
                    string resource = value.Substring("{StaticResource ".Length).Trim();
                    binding.Converter = context.Resources.Where(r => r != null && r.Contains(resource)).Select(r => r[resource]).LastOrDefault() as System.Windows.Data.IValueConverter;
                }
            }
            return binding;
        }

        private static bool TryConvert(object value, Type type, XElement element, out object result)
        {
            result = null;
            var text = value as string;
            if (text == null || type.IsInstanceOfType(value))
            {
                result = value;
                return text != null || value == null || type.IsInstanceOfType(value);
            }
            if (text.StartsWith("{") && !text.StartsWith("{}"))
                return false;
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            var invariant = CultureInfo.InvariantCulture;
            string[] parts = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (plain == typeof(string) || plain == typeof(object)) result = text;
                else if (plain == typeof(double)) result = text == "Auto" ? double.NaN : double.Parse(text, invariant);
                else if (plain == typeof(int)) result = int.Parse(text, invariant);
                else if (plain == typeof(bool)) result = bool.Parse(text);
                else if (plain.IsEnum) result = Enum.Parse(plain, text, true);
                else if (plain == typeof(Thickness)) result = parts.Length == 1 ? new Thickness(D(parts[0])) : parts.Length == 2 ? new Thickness(D(parts[0]), D(parts[1]), D(parts[0]), D(parts[1])) : new Thickness(D(parts[0]), D(parts[1]), D(parts[2]), D(parts[3]));
                else if (plain == typeof(CornerRadius)) result = new CornerRadius(D(parts[0]));
                else if (plain == typeof(Point)) result = new Point(D(parts[0]), D(parts[1]));
                else if (plain == typeof(Rect)) result = new Rect(D(parts[0]), D(parts[1]), D(parts[2]), D(parts[3]));
                else if (plain == typeof(GridLength)) result = text == "Auto" ? GridLength.Auto : text.EndsWith("*") ? new GridLength(text == "*" ? 1 : D(text.TrimEnd('*')), GridUnitType.Star) : new GridLength(D(text));
                else if (plain == typeof(TimeSpan)) result = TimeSpan.Parse(text, invariant);
                else if (plain == typeof(Duration)) result = new Duration(TimeSpan.Parse(text, invariant));
                else if (plain == typeof(Color)) result = ParseColor(text);
                else if (plain == typeof(Brush) || plain == typeof(SolidColorBrush)) result = new SolidColorBrush(ParseColor(text));
                else if (plain == typeof(FontFamily)) result = new FontFamily(text);
                else if (plain == typeof(Uri)) result = new Uri(text, UriKind.RelativeOrAbsolute);
                else if (plain == typeof(Type)) result = ResolveTypeName(element, text);
                else if (plain == typeof(PropertyPath)) result = new PropertyPath(text);
                else if (plain == typeof(FontWeight)) result = text == "Bold" ? FontWeights.Bold : FontWeights.Normal;
                else if (plain == typeof(Cursor)) result = typeof(Cursors).GetField(text).GetValue(null);
                else return false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static double D(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        private static Color ParseColor(string text)
        {
            if (text.StartsWith("#"))
            {
                uint value = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
                if (text.Length <= 7)
                    value |= 0xFF000000;
                return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            }
            var named = typeof(Colors).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named == null)
                throw new FormatException(text);
            return (Color)named.GetValue(null);
        }

        private static Type ResolveTypeName(XElement element, string name)
        {
            int colon = name.IndexOf(':');
            XNamespace ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(name.Substring(0, colon));
            return ResolveType(element, (ns ?? XNamespace.None) + name.Substring(colon + 1));
        }

        private static Type ResolveType(XElement context, XName name)
        {
            string ns = name.NamespaceName;
            if (ns.StartsWith("clr-namespace:"))
            {
                string[] parts = ns.Substring("clr-namespace:".Length).Split(';');
                string fullName = parts[0] + "." + name.LocalName;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(fullName);
                    if (type != null)
                        return type;
                }
                return null;
            }
            if (ns == XamlNs)
                return null;
            return typeof(XamlLoader).Assembly.GetExportedTypes().FirstOrDefault(t => t.Name == name.LocalName && t.Namespace.StartsWith("System.Windows"));
        }
    }
}
