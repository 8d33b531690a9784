/*
 * Fetches an access token by POSTing the client credentials to the auth path under Config.Server.
 * The response goes through the CachedExecute extension with this client's logger and cache. The
 * base constructor receives no authenticator, so token requests carry no bearer header and cannot
 * call back into Authenticator. Exceptions are logged and returned as an error response rather
 * than thrown.
 */
using Clients.General.Extensions;
using Clients.MenuApp.Base;
using Clients.MenuApp.Interfaces;
using Clients.MenuApp.Models;
using LazyCache;
using RestSharp;
using Serilog;
using System;

namespace Clients.MenuApp.Clients
{
    /// <summary>
    ///     Authentication client.
    /// </summary>
    public sealed class AuthenticationClient : BaseClient, IAuthenticationClient
    {
        private const string UriAuthPath = "api/auth/token";

        /// <summary>
        ///     Initializes a new instance of <see cref="AuthenticationClient" />.
        /// </summary>
        /// <param name="appCache">Caching strategy.</param>
        /// <param name="logger"><see cref="ILogger" />.</param>
        /// <param name="config"><see cref="IMenuAppConfig" />.</param>
        public AuthenticationClient(
            IAppCache appCache,
            ILogger logger,
            IMenuAppConfig config) : base(config, appCache, logger)
        {
        }

        /// <summary>
        ///     Requests a new authentication token.
        /// </summary>
        public RestResponse<ResponseData<AuthData>> GetAuthToken(AuthBody body)
        {
            try
            {
                // AddBody serializes the body with Newtonsoft JSON, so AuthBody is sent as
                // client_id and client_secret.
                var request = new RestRequest
                    {
                        Resource = UriAuthPath,
                        Method = Method.Post
                    }
                    .AddHeader("Content-Type", "application/json")
                    .AddHeader("Accept", "application/json")
                    .AddBody(body);

                // The two-hour value is passed as the cache expiry. Repeated calls within that
                // window may be answered from AppCache without reaching the server.
                var cachedResponse = RestClient.CachedExecute<ResponseData<AuthData>>(
                    restRequest: request,
                    logger: Logger,
                    appCache: AppCache,
                    expires: TimeSpan.FromHours(2));

                return cachedResponse;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request ended with an error: {ErrorMessage}", exception.Message);

                // This response has no Data, so callers such as Authenticator treat it as a failed
                // login and add no header.
                return new RestResponse<ResponseData<AuthData>>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
    }
}
