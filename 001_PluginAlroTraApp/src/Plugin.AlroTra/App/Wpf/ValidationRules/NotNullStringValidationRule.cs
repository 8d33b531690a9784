/*
 * Passes only strings that contain a non-whitespace character. Null and non-strings get the
 * must-be-a-string message, and blank text gets the cannot-be-empty one.
 */
using ReactiveUI.Validation.States;

namespace Plugin.AlroTra.App.Wpf.ValidationRules;

internal sealed class NotNullStringValidationRule
{
    public IValidationState Validate(object value)
    {
        return value is string text
            ? string.IsNullOrWhiteSpace(text)
                ? new ValidationState(false, "Value cannot be empty")
                : ValidationState.Valid
            : new ValidationState(false, "Value must be a string");
    }
}
