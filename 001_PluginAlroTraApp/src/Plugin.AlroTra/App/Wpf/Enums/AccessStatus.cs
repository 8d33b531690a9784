/*
 * None is the default (zero) value; the others are Success and Fail.
 */
namespace Plugin.AlroTra.App.Wpf.Enums;

public enum AccessStatus
{
    None,
    Success,
    Fail
}
