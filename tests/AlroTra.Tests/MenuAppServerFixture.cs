using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Clients.MenuApp.Clients;
using Clients.MenuApp.Models;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Serilog;

namespace AlroTra.Tests
{
    /// <summary>
    ///     A MenuApp stand-in server of its own on a free loopback port, and the clients joined as the plug-in joins them.
    /// </summary>
    public sealed class MenuAppServerFixture : IDisposable
    {
        public const int ClientId = 1001;
        public const string ClientSecret = "alrotra-secret";

        public MenuAppServerFixture()
        {
            // Binding to port 0 makes the system pick a free loopback port. The listener is
            // stopped at once so that the server can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = new MenuAppServer.MenuAppServer($"http://127.0.0.1:{port}/",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "menuapp-data.json"));
            Server.Start();
        }

        public MenuAppServer.MenuAppServer Server { get; }

        public MenuAppConfig Config(string secret = ClientSecret) =>
            new MenuAppConfig { Server = Server.Prefix, ClientId = ClientId, ClientSecret = secret };

        public (AuthenticationClient Auth, PosLoyaltyClient Loyalty, MemoryCache Memory) Clients(MenuAppConfig config)
        {
            // A new memory cache on each call keeps this client pair's token apart from other
            // pairs. The cache is returned so that tests can count its entries.
            var memory = new MemoryCache(new MemoryCacheOptions());
            IAppCache cache = new CachingService(new MemoryCacheProvider(memory));
            var auth = new AuthenticationClient(cache, Log.Logger, config);
            return (auth, new PosLoyaltyClient(auth, Log.Logger, cache, config), memory);
        }

        public void Dispose() => Server.Dispose();
    }
}
