/*
 * Carries a loyalty card number, a coupon code and a decimal discount between views.
 */
namespace Plugin.AlroTra.App.Wpf.Models;

public sealed class LoyaltyViewResult
{
    public string CardNumber { get; set; }
    public string Coupon { get; set; }
    public decimal Discount { get; set; }
}
