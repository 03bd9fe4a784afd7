/*
 * Changes the application's theme. It removes every merged resource dictionary that points at
 * either known theme file, then merges the chosen one in their place. A dictionary counts as a
 * theme if its own Source ends with a theme path, or if it has exactly one merged child whose
 * Source does.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ZalviTro
{
    public static class ThemeSelector
    {
        /// <summary>
        /// Maps each theme value to a relative pack path in the ZalviTro assembly; a theme missing
        /// from this map makes the indexer in Select throw KeyNotFoundException.
        /// </summary>
        static readonly IDictionary<IxdalinTheme, Uri> IxdalinThemeDictionary = new Dictionary<IxdalinTheme, Uri>
        {
            { IxdalinTheme.Light, new Uri("ZalviTro;component/Themes/LightVersion.xaml",
                                            UriKind.Relative) },
            { IxdalinTheme.Dark, new Uri("ZalviTro;component/Themes/DarkVersion.xaml",
                                            UriKind.Relative) }
        };

        public static void Select(IxdalinTheme theme)
        {
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;

            // Matches are collected first and removed afterwards, because removing items inside
            // the foreach would invalidate the enumerator.
            Collection<ResourceDictionary> removedCollection = new Collection<ResourceDictionary>();
            foreach (ResourceDictionary dict in mergedDictionaries)
            {
                // Paths are compared by suffix and ignore case, so any dictionary whose path ends
                // in the theme path matches, whatever its casing.
                if (IxdalinThemeDictionary.Values.Any(uri => dict.Source != null && 
                                                    dict.Source.AbsolutePath.EndsWith(uri.OriginalString, StringComparison.OrdinalIgnoreCase)
                                                    || (dict.MergedDictionaries != null && 1 == dict.MergedDictionaries.Count
                                                        && dict.MergedDictionaries[0].Source.AbsolutePath.EndsWith(uri.OriginalString, StringComparison.OrdinalIgnoreCase))))
                {
                    removedCollection.Add(dict);
                }
            }

            foreach (var removed in removedCollection)
            {
                mergedDictionaries.Remove(removed);
            }

            // LoadComponent parses the XAML on every call, giving a new dictionary each time.
            // Because it is added last, its keys win over earlier merged dictionaries that use the
            // same keys.
            ResourceDictionary newLoadedResources = Application.LoadComponent(IxdalinThemeDictionary[theme]) as 
                                                                ResourceDictionary;
            mergedDictionaries.Add(newLoadedResources);
        }
    }
}
