/*
 * ReactiveUI binding converter from Visibility to bool: Visible gives true, Hidden and Collapsed
 * give false, and Not reverses both.
 */
using System;
using System.Windows;
using ReactiveUI;
using Splat;

namespace Plugin.AlroTra.App.Wpf.Converters
{
    public class VisibilityToBoolConverter : IBindingTypeConverter, IEnableLogger
    {
        public bool Not { get; set; }

        public VisibilityToBoolConverter()
        {
            Not = false;
        }

        public VisibilityToBoolConverter(bool not)
        {
            Not = not;
        }

        public int GetAffinityForObjects(Type fromType, Type toType)
        {
            // Claims only Visibility-to-bool bindings.
            if (fromType == typeof(Visibility) && toType == typeof(bool))
                return 100;
            return 0;
        }

        public bool TryConvert(object @from, Type toType, object conversionHint, out object result)
        {
            switch (@from)
            {
                case Visibility v:
                    switch (v)
                    {
                        case Visibility.Visible:
                            result = !Not;
                            return true;
                        // Hidden and Collapsed are treated alike here.
                        default:
                            result = Not;
                            return true;
                    }
                default:
                    // Input that is not a Visibility fails the conversion by returning false.
                    result = Not ? Visibility.Visible : Visibility.Collapsed;
                    return false;
            }
        }
    }
}
