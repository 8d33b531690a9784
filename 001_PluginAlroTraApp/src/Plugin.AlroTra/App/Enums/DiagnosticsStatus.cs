/*
 * Outcome of one diagnostics check: Success or Error.
 */
namespace Plugin.AlroTra.App.Enums
{
    public enum DiagnosticsStatus
    {
        Success,
        Error
    }
}
