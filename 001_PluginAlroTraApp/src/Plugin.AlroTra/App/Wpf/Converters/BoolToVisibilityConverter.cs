/*
 * ReactiveUI binding converter from bool to Visibility, where Not inverts the mapping.
 */
using System;
using System.Windows;
using ReactiveUI;
using Splat;

namespace Plugin.AlroTra.App.Wpf.Converters
{
    public class BoolToVisibilityConverter : IBindingTypeConverter, IEnableLogger
    {
        public bool Not { get; set; }

        public BoolToVisibilityConverter()
        {
            Not = false;
        }

        public BoolToVisibilityConverter(bool not)
        {
            Not = not;
        }

        /// <summary>
        /// An affinity of 100 claims bool-to-Visibility bindings, and 0 declines every other pair
        /// of types.
        /// </summary>
        public int GetAffinityForObjects(Type fromType, Type toType)
        {
            if (fromType == typeof(bool) && toType == typeof(Visibility))
                return 100;
            return 0;
        }

        public bool TryConvert(object from, Type toType, object conversionHint, out object result)
        {
            switch (from)
            {
                case bool b:
                    // XOR with Not: true gives Visible normally and Collapsed when Not is set, and
                    // false gives the reverse.
                    result = (b ^ Not) ? Visibility.Visible : Visibility.Collapsed;
                    return true;
                default:
                    // Input that is not a bool fails the conversion, and the result is set as if
                    // it were false.
                    result = Not ? Visibility.Visible : Visibility.Collapsed;
                    return false;
            }
        }
    }
}
