/*
 * Builds a plain ResourceDictionary from a theme stream by letting the Theme base class parse it
 * and then detaching the first merged dictionary it produced.
 */
using System.Windows;
using System.Windows.Controls.Theming;
using System.IO;
using System.Windows.Resources;

namespace weldavia.SL.Controls
{
    public static class ThemeResourceLoader
    {
        private sealed class GenericThemeResourceLoader : Theme
        {
            public GenericThemeResourceLoader(Stream data) :
                base(data)
            {
                // Takes the first merged dictionary built by the base constructor, then clears the
                // list so the returned dictionary is no longer held by this Theme's Resources.
                m_Return = Resources.MergedDictionaries[0];
                Resources.MergedDictionaries.Clear();
            }

            public ResourceDictionary Return { get { return m_Return; } }
            private ResourceDictionary m_Return;
        }

        public static ResourceDictionary Load(Stream stream)
        {
            var loader = new GenericThemeResourceLoader(stream);
            return loader.Return;
        }

        public static ResourceDictionary LoadAndMerge(Stream stream, ResourceDictionary target)
        {
            ResourceDictionary themeResources = Load(stream);

            // Clearing first leaves the loaded theme as the target's only merged dictionary.
            target.MergedDictionaries.Clear();
            target.MergedDictionaries.Add(themeResources);

            return themeResources;
        }
    }
}
