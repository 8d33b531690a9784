/*
 * ReactiveUI binding converter from string to Visibility: non-blank text gives Visible, blank text
 * gives Collapsed, and Not reverses both.
 */
using System;
using System.Windows;
using ReactiveUI;
using Splat;

namespace Plugin.AlroTra.App.Wpf.Converters
{
    public class NullStringToVisibilityConverter : IBindingTypeConverter, IEnableLogger
    {
        public bool Not { get; set; }

        public NullStringToVisibilityConverter()
        {
            Not = false;
        }

        public NullStringToVisibilityConverter(bool not)
        {
            Not = not;
        }

        public int GetAffinityForObjects(Type fromType, Type toType)
        {
            if (fromType == typeof(string) && toType == typeof(Visibility))
                return 100;
            return 0;
        }

        public bool TryConvert(object from, Type toType, object conversionHint, out object result)
        {
            switch (from)
            {
                case string s:
                    // For example, "abc" with Not false gives Visible. The same text with Not true
                    // gives Collapsed, and "  " with Not true gives Visible.
                    result = (!string.IsNullOrWhiteSpace(s)) ^ Not ? Visibility.Visible : Visibility.Collapsed;
                    return true;
                default:
                    // Null does not match the string pattern, so it lands here: Collapsed unless
                    // Not is set, and the conversion reports failure.
                    result = (Not ? Visibility.Visible : Visibility.Collapsed);
                    return false;
            }
        }
    }
}
