/*
 * Maps the terminal's UI culture to a XAML string resource dictionary inside the plugin assembly
 * and copies its strings into windows and controls. GetCultureResourceDictionary caches the last
 * culture key and dictionary in static fields, so repeated calls for one culture reuse a single
 * loaded dictionary. GetCultureString and SetLanguageDictionary both read through that cache.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Serilog;
using Resto.Front.Api;

namespace Plugin.AlroTra.App.Helpers
{
    public static class CultureHelper
    {
        #region Static and constant fields

        /// <summary>
        /// For example, the culture key "en-US" gives the relative resource path
        /// /Plugin.AlroTra;component/App/Wpf/Res/Strings/Strings.en-US.xaml.
        /// </summary>
        private const string CultureStringsResPathFormat = "/Plugin.AlroTra;component/App/Wpf/Res/Strings/Strings.{0}.xaml";

        private static string _lastLangKey = string.Empty;
        private static ResourceDictionary _lastResourceDictionary = null;

        #endregion

        #region Static and constant methods

        public static string GetUICultureKey()
        {
            var settings = PluginContext.Operations.GetHostTerminalSettings();
            // Null when the host returns no terminal settings or no UI culture.
            return settings?.UICulture?.ToString();
        }

        public static ResourceDictionary GetCultureResourceDictionary()
        {
            string currentLangKey;
            Uri loadUri;
            try
            {
                currentLangKey = GetUICultureKey();
                // The key is stored before the load. If the load throws, the catch caches the
                // en-US dictionary, and later calls with the same key return that fallback instead
                // of trying again.
                if (_lastLangKey != currentLangKey)
                {
                    _lastLangKey = currentLangKey;
                    loadUri = new Uri(string.Format(CultureStringsResPathFormat, currentLangKey), UriKind.Relative);
                    var resourceDictionary = new ResourceDictionary { Source = loadUri };
                    _lastResourceDictionary = resourceDictionary;
                    return resourceDictionary;
                }
                return _lastResourceDictionary;
            }
            catch (Exception)
            {
                // If the en-US dictionary also fails to load, this exception propagates to the
                // caller.
                loadUri = new Uri(string.Format(CultureStringsResPathFormat, "en-US"), UriKind.Relative);
                return _lastResourceDictionary = new ResourceDictionary { Source = loadUri };
            }
        }

        public static string GetCultureUriPath()
        {
            return GetCultureResourceDictionary().Source.LocalPath;
        }

        public static string GetCultureString(string key)
        {
            try
            {
                // The indexer gives null for a missing key, and the cast gives null for a
                // non-string value. "{undefined}" is returned only when the lookup throws.
                return GetCultureResourceDictionary()[key] as string;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed get key {Key}: {ErrorMessage}", key, ex.Message);
                return "{undefined}";
            }
        }

        public static void SetLanguageDictionary(Window window)
        {
            SetLanguageDictionary(window.Resources);
        }

        public static void SetLanguageDictionary(UserControl userControl)
        {
            SetLanguageDictionary(userControl.Resources);
        }

        public static void SetLanguageDictionary(ResourceDictionary resourceDictionary)
        {
            if (resourceDictionary == null) throw new ArgumentNullException(nameof(resourceDictionary));

            var resourceDictionaryGet = GetCultureResourceDictionary();
            // Only merged dictionaries whose source contains "Strings." are changed. Each receives
            // every non-blank string of the current culture, and keys the culture lacks keep their
            // existing values.
            foreach (var dictionary in resourceDictionary.MergedDictionaries
                .Where(item => item.Source.OriginalString.Contains("Strings.")))
            {
                foreach (string currentKey in resourceDictionaryGet.Keys)
                {
                    string value = null;
                    try
                    {
                        value = resourceDictionaryGet[currentKey] as string;
                        if (!string.IsNullOrWhiteSpace(value))
                            dictionary[currentKey] = value;
                    }
                    catch (Exception ex)
                    {
                        // A failing key is logged and skipped so the rest of the keys are still
                        // applied.
                        Log.Error(ex, "Failed to set key {Key} to localized value {Value}: {ErrorMessage}", currentKey, value, ex.Message);
                    }
                }
            }
        }

        #endregion
    }
}
