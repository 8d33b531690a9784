using Clients.MenuApp.Interfaces;

namespace Clients.MenuApp.Models
{
    /// <summary>
    ///     MenuApp's client configuration.
    /// </summary>
    public sealed class MenuAppConfig : IMenuAppConfig
    {
        /// <summary>
        ///     Gets or sets Oauth client.
        /// </summary>
        public int ClientId { get; set; }

        /// <summary>
        ///     Gets or sets Oauth secret.
        /// </summary>
        public string ClientSecret { get; set; }

        /// <summary>
        ///     Gets or sets root domain.
        /// </summary>
        public string Server { get; set; }
        
        /// <summary>
        ///     Gets or sets the flag indicating if the diagnostic should be opened.
        /// </summary>
        public bool OpenDiagnostic { get; set; }

        /// <summary>
        ///     Gets default client configuration.
        /// </summary>
        public static MenuAppConfig Default => new MenuAppConfig
        {
            ClientId = 0,
            ClientSecret = string.Empty,
            Server = "https://api-playground.menu.app",
            OpenDiagnostic = true
        };
    }
}
