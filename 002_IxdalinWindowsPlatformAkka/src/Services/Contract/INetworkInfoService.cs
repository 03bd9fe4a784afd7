/*
 * Contract for reading details of network interfaces, keyed by string.
 */
using System.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.DTO;

namespace Ixdalin.WindowsPlatform.Akka.Services.Contract;

public interface INetworkInfoService
{
    #region Actions

    IDictionary<string, NetworkInterfaceDetails> GetNetworkInterfacesInfo();

    #endregion
}
