/*
 * Maps an AccessStatus value to localized text for ReactiveUI bindings. The text is looked up by
 * resource key through CultureHelper on every conversion and is not cached. The converter claims
 * affinity only for AccessStatus to string. A non-AccessStatus input, or an enum value not listed
 * in the switch, returns the not-verified text and reports failure with false.
 */
using System;
using Plugin.AlroTra.App.Helpers;
using Plugin.AlroTra.App.Wpf.Enums;
using ReactiveUI;
using Splat;

namespace Plugin.AlroTra.App.Wpf.Converters;

public class AccessStatusToStringConverter : IBindingTypeConverter, IEnableLogger
{
    private string SuccessResultValue => CultureHelper.GetCultureString("string_access_status_successfully");
    private string NoneResultValue => CultureHelper.GetCultureString("string_access_status_not_verified");

    private string FailResultValue => CultureHelper.GetCultureString("string_access_status_error");


    public int GetAffinityForObjects(Type fromType, Type toType)
    {
        return fromType == typeof(AccessStatus) && toType == typeof(string) ? 100 : 0;
    }

    public bool TryConvert(object from, Type toType, object conversionHint, out object result)
    {
        if (from is AccessStatus state)
            switch (state)
            {
                case AccessStatus.Success:
                    result = SuccessResultValue;

                    return true;

                case AccessStatus.Fail:
                    result = FailResultValue;

                    return true;
                case AccessStatus.None:
                    result = NoneResultValue;

                    return true;
            }

        // Fallback for any input not matched above: the not-verified text, paired with a false
        // result.
        result = NoneResultValue;

        return false;
    }
}
