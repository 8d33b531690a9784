/*
 * Checks a server address by trying to build a UriBuilder from it. A non-string value is rejected
 * before any parsing. Null gives the address-required message, and a parse failure gives the
 * incorrect-server message.
 */
using System;
using ReactiveUI.Validation.States;

namespace Plugin.AlroTra.App.Wpf.ValidationRules;

internal sealed class ServerAddressValidationRule
{
    public IValidationState Validate(object value)
    {
        if (value is not (string or null))
            return new ValidationState(false, "Server address is not correct");

        try
        {
            var _ = new UriBuilder((string)value);
            return ValidationState.Valid;
        }
        catch (UriFormatException)
        {
            return new ValidationState(false, "Incorrect server entered");
        }
        catch (ArgumentNullException)
        {
            return new ValidationState(false, "Server address required");
        }
    }
}
