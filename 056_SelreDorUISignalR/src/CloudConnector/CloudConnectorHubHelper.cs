/*
 * Pushes cloud connector events from server code to clients through IHubContext, which works
 * outside a hub call. Each method logs its own name with the current connection count, then
 * broadcasts to every connection via Clients.All. It uses the matching CloudConnectorHub constant
 * as the client handler name and the argument as the only payload. Awaiting SendAsync lets send
 * failures reach the caller.
 */
using Microsoft.AspNetCore.SignalR;
using Serilog;
using System.Threading.Tasks;

namespace SelreDor.UI.SignalR.CloudConnector
{
    public class CloudConnectorHubHelper : ICloudConnectorHubHelper
    {
        /// <summary>
        /// Hub context for CloudConnectorHub, usable without a live hub instance or connection.
        /// </summary>
        private readonly IHubContext<CloudConnectorHub> _hubContext;

        public CloudConnectorHubHelper(IHubContext<CloudConnectorHub> hubContext) { _hubContext = hubContext; }

        /// <summary>
        /// Virtual, like each sender here, so a subclass can replace the broadcast; T is serialized
        /// by SignalR and not checked here.
        /// </summary>
        public virtual async Task CloudConnectorRegistrationStatusUpdatedAsync<T>(T status)
        {
            LogInformation(nameof(CloudConnectorRegistrationStatusUpdatedAsync));

            await _hubContext.Clients.All.SendAsync(CloudConnectorHub.OnCloudConnectorRegistrationStatusUpdated, status);
        }

        public virtual async Task CloudConnectorStatusUpdatedAsync<T>(T status)
        {
            LogInformation(nameof(CloudConnectorStatusUpdatedAsync));

            await _hubContext.Clients.All.SendAsync(CloudConnectorHub.OnCloudConnectorStatusUpdated, status);
        }

        public virtual async Task CloudConnectorRegistrationInfoAsync<T>(T details)
        {
            LogInformation(nameof(CloudConnectorRegistrationInfoAsync));

            await _hubContext.Clients.All.SendAsync(CloudConnectorHub.OnRegistrationInfo, details);
        }

        public virtual async Task CloudConnectorRegistrationInfoErrorAsync<T>(T status)
        {
            LogInformation(nameof(CloudConnectorRegistrationInfoErrorAsync));

            await _hubContext.Clients.All.SendAsync(CloudConnectorHub.OnRegistrationInfoError, status);
        }

        public virtual async Task CloudConnectorRegistrationProcessedAsync<T>(T result)
        {
            LogInformation(nameof(CloudConnectorRegistrationProcessedAsync));

            await _hubContext.Clients.All.SendAsync(CloudConnectorHub.OnRegistrationProcessed, result);
        }

        public virtual async Task CloudConnectorUnregistrationProcessedAsync<T>(T result)
        {
            LogInformation(nameof(CloudConnectorUnregistrationProcessedAsync));

            await _hubContext.Clients.All.SendAsync(CloudConnectorHub.OnUnregistrationProcessed, result);
        }

        public virtual async Task UserCompaniesObtainedAsync<T>(T result)
        {
            LogInformation(nameof(UserCompaniesObtainedAsync));

            await _hubContext.Clients.All.SendAsync(CloudConnectorHub.OnUserCompaniesObtained, result);
        }

        /// <summary>
        /// Sends the event with no arguments, so client handlers receive none.
        /// </summary>
        public virtual async Task ErrorObtainingUserCompaniesAsync()
        {
            LogInformation(nameof(ErrorObtainingUserCompaniesAsync));

            await _hubContext.Clients.All.SendAsync(CloudConnectorHub.OnErrorObtainingUserCompanies);
        }

        /// <summary>
        /// Logs before sending, so the line appears even if SendAsync fails; the count is of
        /// connections in the shared set, not distinct users.
        /// </summary>
        private static void LogInformation(string method)
        {
            Log.Information("[SignalR] [{method}] Send to {clients} clients.", method, ConnectedClients.CloudConnectorHub_ConnectedIds.Count);
        }
    }
}
