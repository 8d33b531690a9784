/*
 * Adds a bearer token to each request a RestSharp client sends. It asks IAuthenticationClient for
 * a token using the configured client ID and secret. The Authorization header is set only when the
 * response succeeded, its status is "OK" and the token is not blank. A failed check leaves the
 * request unchanged without raising an error. Only an exception is logged and returned as a
 * faulted ValueTask.
 */
using Clients.MenuApp.Interfaces;
using Clients.MenuApp.Models;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Clients.MenuApp.Base
{
    /// <summary>
    ///     MenuApp's authenticator handler.
    /// </summary>
    public sealed class Authenticator : IAuthenticator
    {
        private const string BearerName = "Bearer";
        private const string AuthorizationHeaderName = "Authorization";

        private readonly IAuthenticationClient _authClient;
        private readonly IMenuAppConfig _config;

        /// <summary>
        ///     Initializes a new instance of <see cref="Authenticator" />.
        /// </summary>
        /// <param name="authClient"><see cref="IAuthenticationClient" />.</param>
        /// <param name="config"><see cref="IMenuAppConfig" />.</param>
        public Authenticator(
            IAuthenticationClient authClient,
            IMenuAppConfig config)
        {
            _authClient = authClient;
            _config = config;
        }

        /// <inheritdoc cref="IAuthenticator.Authenticate" />
        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            try
            {
                // The shown AuthenticationClient gets this token through a cached call with a
                // two-hour expiry, so later requests can reuse one token.
                var auth = _authClient.GetAuthToken(new AuthBody
                {
                    ClientId = _config.ClientId,
                    ClientSecret = _config.ClientSecret
                });

                // A null or unsuccessful response adds no header, so the request is sent without
                // authorization.
                if (auth?.IsSuccessful == true)
                {
                    var authResponse = auth.Data;

                    // The comparison is exact and case-sensitive, so "ok" also counts as a
                    // failure.
                    if (authResponse.Status != "OK")
                        return new ValueTask();

                    var authData = authResponse.Data;
                    if (authData == null)
                        return new ValueTask();

                    if (string.IsNullOrWhiteSpace(authData.Token))
                        return new ValueTask();

                    // The token "abc" gives "Bearer abc". AddOrUpdateHeader replaces any earlier
                    // Authorization header instead of adding a second one.
                    request.AddOrUpdateHeader(AuthorizationHeaderName, string.Format(
                        "{0} {1}",
                        BearerName,
                        authData.Token));
                        
                    return new ValueTask();
                }

                return new ValueTask();
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Authentication failed: {ErrorMessage}", exception.Message);
                // The exception reaches whoever awaits the ValueTask; Authenticate itself does not
                // throw it.
                return new ValueTask(Task.FromException(exception));
            }
        }
    }
}
