/*
 * The iikoFront services are read through on every access, so they follow whatever the host has
 * set. MenuAppConfig is loaded at most once a minute through the shared LazyCache cache, and the
 * Ninject kernel resolves IMenuAppConfig through that property on each request, so clients built
 * later see the current config. Credentials re-authenticate by PIN on every read.
 */
using System;
using Clients.MenuApp.Clients;
using Clients.MenuApp.Interfaces;
using Clients.MenuApp.Models;
using LazyCache;
using Ninject;
using Plugin.AlroTra.App.Helpers.Config;
using Plugin.Extension;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin.AlroTra.App
{
    /// <summary>
    ///     What the plug-in's handlers and views share: iikoFront's services, the cache, the MenuApp config and clients.
    /// </summary>
    public static class PluginContext
    {
        internal const string MenuAppConfigKey = "MenuAppConfig";

        private static ViewSession _viewSession;

        public static IOperationService Operations => Resto.Front.Api.PluginContext.Operations;

        public static INotificationService Notifications => Resto.Front.Api.PluginContext.Notifications;

        public static IIntegrationService Integration => Resto.Front.Api.PluginContext.Integration;

        public static IAppCache AppCache { get; } = new CachingService();

        public static MenuAppConfig MenuAppConfig =>
            AppCache.GetOrAdd(MenuAppConfigKey, () => new MenuAppConfigLoader().Load(), DateTimeOffset.Now.AddMinutes(1));

        public static StandardKernel Kernel { get; } = CreateKernel();

        /// <summary>
        /// The binding has no singleton scope, so every read builds a new client.
        /// </summary>
        public static IPosLoyaltyClient PosLoyaltyClient => Kernel.Get<IPosLoyaltyClient>();

        public static ICredentials Credentials
        {
            get
            {
                try
                {
                    return Operations.AuthenticateByPin(Consts.IikoUserPin);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "The plug-in user was not authenticated: {ErrorMessage}", exception.Message);
                    // Callers get null instead of the exception and must check for it.
                    return null;
                }
            }
        }

        /// <summary>
        /// Created on first use and kept for the rest of the process.
        /// </summary>
        public static ViewSession ViewSession => _viewSession ??= new ViewSession();

        private static StandardKernel CreateKernel()
        {
            var kernel = new StandardKernel();
            kernel.Bind<IMenuAppConfig>().ToMethod(_ => MenuAppConfig);
            kernel.Bind<IAppCache>().ToConstant(AppCache);
            // Read at each resolution, so clients get whatever logger AlroTraPlugin set.
            kernel.Bind<ILogger>().ToMethod(_ => Log.Logger);
            kernel.Bind<IAuthenticationClient>().To<AuthenticationClient>();
            kernel.Bind<IPosLoyaltyClient>().To<PosLoyaltyClient>();
            return kernel;
        }
    }
}
