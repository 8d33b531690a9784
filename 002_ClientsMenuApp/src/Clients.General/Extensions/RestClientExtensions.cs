using System;
using System.Linq;
using LazyCache;
using Newtonsoft.Json;
using RestSharp;
using Serilog;

namespace Clients.General.Extensions
{
    /// <summary>
    ///     Shared helpers to run REST requests with logging and caching.
    /// </summary>
    public static class RestClientExtensions
    {
        /// <summary>
        ///     Runs the request and logs it with its outcome.
        /// </summary>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest restRequest, ILogger logger)
        {
            logger.Information("Request {Method} {Resource}", restRequest.Method, restRequest.Resource);

            var response = client.Execute<T>(restRequest);

            if (response.IsSuccessful)
                logger.Information("Response {StatusCode} {Resource}: {Content}",
                    (int)response.StatusCode, restRequest.Resource, response.Content);
            else
                logger.Warning("Response {StatusCode} {Resource}: {ErrorMessage} {Content}",
                    (int)response.StatusCode, restRequest.Resource, response.ErrorMessage, response.Content);

            return response;
        }

        /// <summary>
        ///     Answers the request from the cache while a successful response to it is kept there;
        ///     otherwise runs it and keeps a successful response for <paramref name="expires" />.
        /// </summary>
        public static RestResponse<T> CachedExecute<T>(this RestClient client, RestRequest restRequest, ILogger logger,
            IAppCache appCache, TimeSpan expires)
        {
            var body = restRequest.Parameters.OfType<BodyParameter>().FirstOrDefault()?.Value;
            var key = $"{client.BuildUri(restRequest)}:{JsonConvert.SerializeObject(body)}";

            if (appCache.TryGetValue(key, out RestResponse<T> cached))
                return cached;

            var response = client.Execute<T>(restRequest, logger);

            if (response.IsSuccessful)
                appCache.Add(key, response, DateTimeOffset.Now.Add(expires));

            return response;
        }
    }
}
