/*
 * Supplies the MenuApp client settings to the shared loader. The seed file base.menuapp_config.xml
 * sits beside the assembly, and menuapp_config.xml sits in the configs directory.
 */
using Clients.MenuApp.Models;

namespace Plugin.AlroTra.App.Helpers.Config
{
    internal sealed class MenuAppConfigLoader : BaseConfigLoader<MenuAppConfig>
    {
        protected override string BaseConfigFileName => "base.menuapp_config.xml";

        protected override string ConfigFileName => "menuapp_config.xml";

        protected override MenuAppConfig GetDefaultConfig()
        {
            return MenuAppConfig.Default;
        }
    }
}
