/*
 * Groups operating-system queries: an OperativeSystem string array, try-pattern network interface
 * lookup per correlation id, and internet connection checks.
 */
using Ixdalin.Foundation;
using SelreDor.UI.Akka.Features.NetworkInterfaces.DTOs;

namespace SelreDor.UI.Akka.Services.Contract
{
    public interface IOperationSystemMapper
    {
        string[] OperativeSystem { get; }

        bool TryGetNetworkInterfacesInfo(Guid correlationId, out Result<IDictionary<string, NetworkInterfaceDetails>, Exception> value);

        /// <summary>
        /// Blocking check; VerifyInternetConnectionAsync is the Task-based form of the same check.
        /// </summary>
        bool VerifyInternetConnection();

        Task<bool> VerifyInternetConnectionAsync();
    }
}
