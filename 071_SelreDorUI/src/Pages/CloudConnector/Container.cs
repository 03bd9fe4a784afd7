/*
 * Container page section that maps the cloud connector hub to its full URL and adds no hub
 * listeners of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using SelreDor.UI.Pages.CloudConnector.Components;
using SelreDor.UI.Shared;
using SelreDor.UI.SignalR;

namespace SelreDor.UI.Pages.CloudConnector

{
    public partial class Container : BaseContainer
    {
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;

        /// <summary>
        /// The trailing slash is trimmed from the base URI so that it does not double up with the
        /// hub's path when the two are joined.
        /// </summary>
        protected override IDictionary<Hubs, string> RegisterHubsURL() => new Dictionary<Hubs, string>()
        {
            { Hubs.CLOUD_CONNECTOR, NavigationManager.BaseUri.TrimEnd('/') + Hubs.CLOUD_CONNECTOR.URL },
        };

        protected override void RegisterListeners() { }
    }
}
