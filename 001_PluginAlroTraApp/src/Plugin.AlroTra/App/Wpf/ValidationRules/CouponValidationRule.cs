/*
 * Accepts only a string of exactly nine characters as a coupon. Null, any other length and
 * non-string values all get the same error state.
 */
using ReactiveUI.Validation.States;

namespace Plugin.AlroTra.App.Wpf.ValidationRules;

internal sealed class CouponValidationRule
{
    public IValidationState Validate(object value)
    {
        if (value == null)
            return new ValidationState(false, "Incorrect coupon entered");
        
        if (value is string { Length: 9 })
            return ValidationState.Valid;

        return new ValidationState(false, "Incorrect coupon entered");
    }
}
