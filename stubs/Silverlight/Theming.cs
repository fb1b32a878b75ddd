// Stand-in for the Silverlight Toolkit's System.Windows.Controls.Theming.Theme: a content
// control whose resources merge the resource dictionary of a theme's XAML stream.
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows.Controls.Theming
{
    public class Theme : ContentControl
    {
        public Theme() { }

        /// <summary>Setting it merges the resources of the theme's XAML.</summary>
        public Uri ThemeUri
        {
            get { return themeUri; }
            set
            {
                themeUri = value;
                Resources.MergedDictionaries.Clear();
                Resources.MergedDictionaries.Add(Application.GetResourceStream(value) is Resources.StreamResourceInfo info
                    ? (ResourceDictionary)Markup.XamlLoader.Create(XElement.Load(info.Stream), Assembly.GetCallingAssembly(), new System.Collections.Generic.Dictionary<string, object>())
                    : new ResourceDictionary());
            }
        }

        private Uri themeUri;

        public Theme(Stream themeResourceStream)
        {
            var dictionary = (ResourceDictionary)Markup.XamlLoader.Create(XElement.Load(themeResourceStream), Assembly.GetCallingAssembly(), new System.Collections.Generic.Dictionary<string, object>());
            Resources.MergedDictionaries.Add(dictionary);
        }
    }
}
