/*
 * ReactiveUI binding converter from string to bool: an empty or whitespace string gives true, and
 * any other string gives false.
 */
using System;
using ReactiveUI;
using Splat;

namespace Plugin.AlroTra.App.Wpf.Converters
{
    public class NullStringToTrueConverter : IBindingTypeConverter, IEnableLogger
    {
        /// <summary>
        /// Claims only string-to-bool bindings.
        /// </summary>
        public int GetAffinityForObjects(Type fromType, Type toType)
        {
            if (fromType == typeof(string) && toType == typeof(bool))
                return 100;
            return 0;
        }

        public bool TryConvert(object from, Type toType, object conversionHint, out object result)
        {
            switch (from)
            {
                case string s:
                    result = string.IsNullOrWhiteSpace(s);
                    return true;
                // A null reference does not match the string pattern and lands here. So null gives
                // false with a failed conversion, and only an empty or whitespace string gives
                // true.
                default:
                    result = false;
                    return false;
            }
        }
    }
}
