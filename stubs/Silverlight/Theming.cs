// Stand-in for the Silverlight Toolkit's System.Windows.Controls.Theming.Theme: a content
// control whose resources merge the resource dictionary of a theme's XAML stream.
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows.Controls.Theming
{
    public class Theme : ContentControl
    {
        public Theme(Stream themeResourceStream)
        {
            var dictionary = (ResourceDictionary)Markup.XamlLoader.Create(XElement.Load(themeResourceStream), Assembly.GetCallingAssembly(), new System.Collections.Generic.Dictionary<string, object>());
            Resources.MergedDictionaries.Add(dictionary);
        }
    }
}
