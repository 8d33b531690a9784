using Clients.MenuApp.Models;
using RestSharp;

namespace Clients.MenuApp.Interfaces
{
    /// <summary>
    /// Pos loyalty client contract.
    /// </summary>
    public interface IPosLoyaltyClient
    {
        /// <summary>
        /// Calculates ticket discounts.
        /// </summary>
        RestResponse<ResponseData<CalculateData>> CalculateDiscount(CalculateBody body);
        
        /// <summary>
        /// Confirms ticket.
        /// </summary>
        RestResponse<ResponseData<ConfirmData>> ConfirmTicket(ConfirmBody body);
    }
}
