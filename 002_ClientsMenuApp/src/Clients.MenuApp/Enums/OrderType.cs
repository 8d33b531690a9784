namespace Clients.MenuApp.Enums
{
    /// <summary>
    ///     POS's order enum.
    /// </summary>
    public enum OrderType
    {
        /// <summary>
        /// Without a converter these numbers are sent as order_type_id, so changing them changes
        /// the payload.
        /// </summary>
        DineIn = 1,
        TakeOut = 6,
        Delivery = 7
    }
}
