using Clients.MenuApp.Interfaces;
using LazyCache;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using System;
using System.Net;

namespace Clients.MenuApp.Base
{
    /// <summary>
    ///     Client to share fields and create an unique RestClient.
    /// </summary>
    public abstract class BaseClient
    {
        /// <summary>
        ///     REST client.
        /// </summary>
        public RestClient RestClient { get; private set; }

        /// <summary>
        ///     Client configuration.
        /// </summary>
        public IMenuAppConfig Config { get; private set; }

        /// <summary>
        ///     Caching strategy.
        /// </summary>
        public IAppCache AppCache { get; }

        /// <summary>
        ///     POS logger.
        /// </summary>
        public ILogger Logger { get; }

        /// <summary>
        ///     Initializes a new instance of <see cref="BaseClient" />.
        /// </summary>
        /// <param name="config"><see cref="IMenuAppConfig" />.</param>
        /// <param name="appCache">Caching strategy.</param>
        /// <param name="logger"><see cref="ILogger" />.</param>
        /// <param name="authenticator">MenuApp's authenticator.</param>
        protected BaseClient(
            IMenuAppConfig config,
            IAppCache appCache,
            ILogger logger,
            IAuthenticator authenticator = null)
        {
            Config = config;
            AppCache = appCache;
            Logger = logger;
            // This is a process-wide setting; every client constructed sets it again, and it also
            // applies to other HTTP code in the process.
            ServicePointManager.UseNagleAlgorithm = false;

            // new Uri throws if Config.Server is null or not an absolute URI. The timeout works
            // out to 5000 ms.
            var options = new RestClientOptions
            {
                BaseUrl = new Uri(Config.Server),
                MaxTimeout = (int)TimeSpan.FromSeconds(5).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 2,
                ThrowOnDeserializationError = false,
                Expect100Continue = true,
            };

            // AuthenticationClient passes no authenticator, so the token request is sent without a
            // bearer header.
            RestClient = new RestClient(
                options: options,
                configureDefaultHeaders: null)
            {
                Authenticator = authenticator
            };

            // This makes the JsonProperty names on the models apply to bodies and responses.
            RestClient.UseNewtonsoftJson();
        }
    }
}
