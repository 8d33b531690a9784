/*
 * Accepts only a string of exactly ten characters as a card number. Null, any other length and
 * non-string values all get the same error state.
 */
using ReactiveUI.Validation.States;

namespace Plugin.AlroTra.App.Wpf.ValidationRules;

internal sealed class CardNumberValidationRule
{
    public IValidationState Validate(object value)
    {
        if (value == null)
            return new ValidationState(false, "Incorrect card number entered");

        if (value is string { Length: 10 })
            return ValidationState.Valid;

        return new ValidationState(false, "Incorrect card number entered");
    }
}
