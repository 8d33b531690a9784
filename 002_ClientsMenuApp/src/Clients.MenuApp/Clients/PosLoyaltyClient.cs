/*
 * Calls two loyalty endpoints, discount calculation and ticket confirmation, on the server from
 * the configuration. The constructor wraps the authentication client in an Authenticator, so
 * RestSharp adds a bearer header before each request. Both methods follow the same steps: build a
 * JSON POST, run it through the Execute extension with the logger, and turn any exception into an
 * error response. Unlike the token request, these calls pass no cache.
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
    ///     MenuApp's client.
    /// </summary>
    public sealed class PosLoyaltyClient : BaseClient, IPosLoyaltyClient
    {
        /// <summary>
        /// The paths are relative and resolve against the BaseUrl built from Config.Server.
        /// </summary>
        private const string UriCalculatePath = "api/pos/loyalty/calculate-discount";
        private const string UriConfirmPath = "api/pos/loyalty/confirm-ticket";

        /// <summary>
        ///     Initializes a new instance of <see cref="PosLoyaltyClient" />.
        /// </summary>
        /// <param name="authClient"><see cref="IAuthenticationClient" />.</param>
        /// <param name="logger"><see cref="ILogger" />.</param>
        /// <param name="appCache">Caching strategy.</param>
        /// <param name="config"><see cref="IMenuAppConfig" />.</param>
        public PosLoyaltyClient(
            IAuthenticationClient authClient,
            ILogger logger,
            IAppCache appCache,
            IMenuAppConfig config) : base(config, appCache, logger, new Authenticator(authClient, config))
        {
        }

        /// <summary>
        ///     Calculates ticket discounts.
        /// </summary>
        public RestResponse<ResponseData<CalculateData>> CalculateDiscount(CalculateBody body)
        {
            try
            {
                // Newtonsoft names the fields from CalculateBody's attributes, "discounts" and
                // "ticket".
                var request = new RestRequest
                    {
                        Resource = UriCalculatePath,
                        Method = Method.Post
                    }
                    .AddHeader("Content-Type", "application/json")
                    .AddHeader("Accept", "application/json")
                    .AddBody(body);

                // This call passes no cache, so each calculation is sent to the server.
                var response = RestClient.Execute<ResponseData<CalculateData>>(
                    restRequest: request,
                    logger: Logger);

                return response;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request ended with an error: {ErrorMessage}", exception.Message);

                // The error response has no Data, so callers must check ErrorException or
                // IsSuccessful before using the result.
                return new RestResponse<ResponseData<CalculateData>>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
        
        /// <summary>
        ///     Confirms ticket.
        /// </summary>
        public RestResponse<ResponseData<ConfirmData>> ConfirmTicket(ConfirmBody body)
        {
            try
            {
                // ConfirmBody ignores null values, so a missing loyalty_code or sms_number is left
                // out of the JSON.
                var request = new RestRequest
                    {
                        Resource = UriConfirmPath,
                        Method = Method.Post
                    }
                    .AddHeader("Content-Type", "application/json")
                    .AddHeader("Accept", "application/json")
                    .AddBody(body);

                // This call passes no cache either, so each confirmation reaches the server.
                var response = RestClient.Execute<ResponseData<ConfirmData>>(
                    restRequest: request,
                    logger: Logger);

                return response;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request ended with an error: {ErrorMessage}", exception.Message);

                // Failures come back the same way as in CalculateDiscount: logged, with the
                // exception and its message.
                return new RestResponse<ResponseData<ConfirmData>>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
    }
}
