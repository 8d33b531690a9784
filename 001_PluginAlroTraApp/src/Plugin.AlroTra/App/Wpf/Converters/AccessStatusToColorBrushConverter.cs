/*
 * Maps an AccessStatus value to a solid brush for ReactiveUI bindings: green for Success, red for
 * Fail and yellow for None. The converter claims affinity only for the AccessStatus-to-Brush pair.
 * Any other input returns a red brush together with false.
 */
using System;
using System.Windows.Media;
using Plugin.AlroTra.App.Wpf.Enums;
using ReactiveUI;
using Splat;

namespace Plugin.AlroTra.App.Wpf.Converters;

public class AccessStatusToColorBrushConverter : IBindingTypeConverter, IEnableLogger
{
    /// <summary>
    /// RGB components of the three status colours. Each conversion wraps one of them in a new
    /// SolidColorBrush.
    /// </summary>
    private readonly Color _green = Color.FromRgb(112, 185, 108);
    private readonly Color _red = Color.FromRgb(237, 88, 1);
    private readonly Color _yellow = Color.FromRgb(255, 168, 0);

    public int GetAffinityForObjects(Type fromType, Type toType)
    {
        return fromType == typeof(AccessStatus) && toType == typeof(Brush) ? 100 : 0;
    }

    public bool TryConvert(object from, Type toType, object conversionHint, out object result)
    {
        if (from is AccessStatus state)
            switch (state)
            {
                case AccessStatus.Success:
                    result = new SolidColorBrush(_green);

                    return true;

                case AccessStatus.Fail:
                    result = new SolidColorBrush(_red);

                    return true;
                case AccessStatus.None:
                    result = new SolidColorBrush(_yellow);

                    return true;
            }

        result = new SolidColorBrush(_red);

        return false;
    }
}
