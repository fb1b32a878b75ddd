/*
 * A resource dictionary that swaps a theme in and out whenever its ThemeSource Uri changes.
 * Setting the property runs the change callback, which removes the previously merged theme
 * dictionary and its copied styles. It then loads the new Uri's resource stream through
 * ThemeResourceLoader, merges the result, and copies each Style keyed by a Type under that type's
 * assembly-qualified name. m_ThemeMergedDictionary tracks the one theme dictionary currently
 * merged, so the next change can undo it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Controls.Theming;
using System;

namespace weldavia.SL.Controls
{
    public sealed class ThemeResourceDictionary : ResourceDictionary
    {
        private ResourceDictionary m_ThemeMergedDictionary;

        public Uri ThemeSource
        {
            get { return (Uri)GetValue(ThemeSourceProperty); }
            set { SetValue(ThemeSourceProperty, value); }
        }
        public static readonly DependencyProperty ThemeSourceProperty = DependencyProperty.Register(
            "ThemeSource", typeof(Uri), typeof(ThemeResourceDictionary), new PropertyMetadata(null, (a, b) =>
            {
                Uri newUri = (Uri)b.NewValue;
                Uri oldUri = (Uri)b.OldValue;
                // Equal Uris skip the reload, so assigning the same theme again leaves the merged
                // dictionaries untouched.
                if (oldUri != newUri)
                    (a as ThemeResourceDictionary).UpdateMergedDictionary(oldUri, newUri);
            }));

        private void UpdateMergedDictionary(Uri oldUri, Uri newUri)
        {
            RemoveLastThemeMergedDictionary();

            if (newUri == null)
                return;

            //If Uri is not null, enumerate Resource Dictionary
            ResourceDictionary resourceDictionary = LoadThemeDictionary(newUri);
            if (resourceDictionary != null)
                ParseDictionary(resourceDictionary);
        }

        private void ParseDictionary(ResourceDictionary source)
        {
            MergedDictionaries.Add(source);

            // ToList snapshots the matches before this dictionary is written to; for example, a
            // Style keyed by typeof(Button) is also stored under Button's assembly-qualified name
            // string.
            foreach (var kvp in source.Where(kvp => kvp.Key is Type && kvp.Value is Style).ToList())
                this[((Type)kvp.Key).AssemblyQualifiedName] = kvp.Value;

            m_ThemeMergedDictionary = source;
        }

        private static ResourceDictionary LoadThemeDictionary(Uri newUri)
        {
            object resourceStreamResult = Application.GetResourceStream(newUri);
            // A missing resource gives no StreamResourceInfo, so the theme stays unloaded instead
            // of throwing.
            if (!(resourceStreamResult is StreamResourceInfo))
                return null;

            using (System.IO.Stream stream = (resourceStreamResult as StreamResourceInfo).Stream)
                return ThemeResourceLoader.Load(stream);
        }

        private void RemoveLastThemeMergedDictionary()
        {
            if (m_ThemeMergedDictionary == null)
                return;

            // Removes exactly the string keys ParseDictionary added, which is why this runs before
            // the field is cleared.
            foreach (var kvp in m_ThemeMergedDictionary.Where(kvp => kvp.Key is Type && kvp.Value is Style).ToList())
                Remove(((Type)kvp.Key).AssemblyQualifiedName);
            MergedDictionaries.Remove(m_ThemeMergedDictionary);
            m_ThemeMergedDictionary = null;
        }
    }
}
