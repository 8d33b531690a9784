/*
 * Adds a plugin-menu button that opens the MenuApp configuration window, and removes it again on
 * Dispose.
 */
using Plugin.AlroTra.App.Helpers;
using Plugin.AlroTra.App.Wpf.Views.Configs;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reactive.Disposables;

namespace Plugin.AlroTra.App.Handlers
{
    public sealed class PluginButtonsHandler : IDisposable
    {
        /// <summary>
        /// Holds the button registration returned by AddButtonToPluginsMenu.
        /// </summary>
        private readonly IDisposable _subscription;

        private string MenuAppConfigString => CultureHelper.GetCultureString("string_config_menu_app");

        internal PluginButtonsHandler()
        {
            var subscription = new CompositeDisposable();

            subscription.Add(PluginContext.Operations.AddButtonToPluginsMenu(MenuAppConfigString, OpenMenuAppConfigurator));

            _subscription = subscription;
        }

        private void OpenMenuAppConfigurator((IViewManager viewManager, IReceiptPrinter _) arg)
        {
            try
            {
                // The view manager from the button press is passed to the configurator view; any
                // error while showing it is logged rather than thrown back to the menu.
                PluginContext.ViewSession.ShowView(() => new MenuAppConfiguratorView(arg.viewManager));
            }
            catch (Exception exception)
            {
                Log.Error(exception, exception.Message);
            }
        }

        public void Dispose()
        {
            // Disposing the composite unregisters the menu button.
            _subscription.Dispose();

            GC.SuppressFinalize(this);
        }
    }
}
