/*
 * Compile-time constants: a license module number, a user PIN, two service URLs, and release and
 * naming values. Const values are copied into the assemblies that use them when those are
 * compiled, so a change here needs them rebuilt.
 */
namespace Plugin.Extension
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 61040018;

        public const string IikoUserPin = "YOUR_USER_PIN";

        public const string SentryDsn = "https://YOUR_SENTRY_KEY@sentry.example/65";
        public const string ElkUrl = "https://crm4rest.elk.example";

        public const string ReleaseVersion = "0.2.11";
        public const string ReleaseType = "market";
        public const string ProjectName = "iiko-pizzeria";
        public const string SourceName = "plugin";
        public const string PluginName = "Pizzeria";
    }
}
