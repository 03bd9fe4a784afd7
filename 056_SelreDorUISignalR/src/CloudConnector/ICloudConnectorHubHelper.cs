/*
 * Contract for broadcasting cloud connector events, implemented by CloudConnectorHubHelper so
 * callers can depend on it. Each generic method forwards its argument as the event payload;
 * ErrorObtainingUserCompaniesAsync carries none.
 */
using System.Threading.Tasks;

namespace SelreDor.UI.SignalR.CloudConnector
{
    public interface ICloudConnectorHubHelper
    {
        Task CloudConnectorRegistrationInfoAsync<T>(T details);
        Task CloudConnectorRegistrationInfoErrorAsync<T>(T status);
        Task CloudConnectorRegistrationProcessedAsync<T>(T result);
        Task CloudConnectorRegistrationStatusUpdatedAsync<T>(T status);
        Task CloudConnectorStatusUpdatedAsync<T>(T status);
        Task CloudConnectorUnregistrationProcessedAsync<T>(T result);
        Task ErrorObtainingUserCompaniesAsync();
        Task UserCompaniesObtainedAsync<T>(T result);
    }
}
