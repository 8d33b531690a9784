/*
 * Supplies the plugin's own settings to the shared loader. The seed file
 * base.alrotra_plugin_config.xml sits beside the assembly, the working copy
 * alrotra_plugin_config.xml sits in the configs directory, and a new empty config is the fallback.
 */
using Plugin.AlroTra.App.Models;

namespace Plugin.AlroTra.App.Helpers.Config
{
    internal sealed class AlroTraPluginConfigLoader : BaseConfigLoader<AlroTraPluginConfig>
    {
        protected override string BaseConfigFileName => "base.alrotra_plugin_config.xml";

        protected override string ConfigFileName => "alrotra_plugin_config.xml";

        protected override AlroTraPluginConfig GetDefaultConfig()
        {
            return AlroTraPluginConfig.Default;
        }
    }
}
