/*
 * Try-pattern lookup of string-keyed network interface details for a correlation id, wrapped in a
 * Result that may carry an Exception.
 */
using Ixdalin.Foundation;
using SelreDor.UI.Akka.Features.NetworkInterfaces.DTOs;

namespace SelreDor.UI.Akka.Services.Contract;

public interface IDataPersistance
{
    bool TryGetNetworkInterfacesInfo(Guid correlationId, out Result<IDictionary<string, NetworkInterfaceDetails>, Exception> value);
}
