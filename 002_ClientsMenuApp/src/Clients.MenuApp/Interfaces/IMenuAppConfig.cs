namespace Clients.MenuApp.Interfaces
{
    /// <summary>
    ///     MenuApp's client configuration.
    /// </summary>
    public interface IMenuAppConfig
    {
        /// <summary>
        ///     Gets or sets Oauth client.
        /// </summary>
        int ClientId { get; set; }

        /// <summary>
        ///     Gets or sets Oauth secret.
        /// </summary>
        string ClientSecret { get; set; }

        /// <summary>
        ///     Gets or sets root domain.
        /// </summary>
        string Server { get; set; }
        
        /// <summary>
        ///     Gets or sets the flag indicating if the diagnostic should be opened.
        /// </summary>
        bool OpenDiagnostic { get; set; }
    }
}
