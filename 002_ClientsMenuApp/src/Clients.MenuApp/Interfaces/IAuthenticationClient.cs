using Clients.MenuApp.Models;
using RestSharp;

namespace Clients.MenuApp.Interfaces
{
    /// <summary>
    /// Authentication client contract.
    /// </summary>
    public interface IAuthenticationClient
    {
        /// <summary>
        /// Requests a new authentication token.
        /// </summary>
        RestResponse<ResponseData<AuthData>> GetAuthToken(AuthBody body);
    }
}
