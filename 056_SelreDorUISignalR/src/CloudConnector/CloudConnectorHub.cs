/*
 * Hub endpoint for cloud connector events with no client-callable methods; it only carries server
 * pushes from CloudConnectorHubHelper. The constants are the client handler names passed to
 * SendAsync, so changing a value breaks clients that listen on the old name. The constructor hands
 * BaseHub this hub's static connection set.
 */
using Microsoft.AspNetCore.SignalR;

namespace SelreDor.UI.SignalR.CloudConnector
{    
    public sealed class CloudConnectorHub : BaseHub
    {
        public const string OnCloudConnectorRegistrationStatusUpdated = "OnCloudConnectorRegistrationStatusUpdated";
        public const string OnCloudConnectorStatusUpdated = "OnCloudConnectorStatusUpdated";        
        public const string OnRegistrationInfo = "OnRegistrationInfo";
        public const string OnRegistrationInfoError = "OnRegistrationInfoError";
        public const string OnRegistrationProcessed = "OnRegistrationProcessed";
        public const string OnUnregistrationProcessed = "OnUnregistrationProcessed";
        public const string OnUserCompaniesObtained = "OnUserCompaniesObtained";
        public const string OnErrorObtainingUserCompanies = "OnErrorObtainingUserCompanies";

        protected override string DisplayName => "CloudConnector HUB";

        public CloudConnectorHub() : base(ConnectedClients.CloudConnectorHub_ConnectedIds) { }
    }
}
