/*
 * Stores and loads network drive entries as a whole HashSet of NetworkDriveDto, and fetches single
 * entries by their Guid.
 */
using SelreDor.UI.NetworkFolders.Abstractions.DTOs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;

public interface IPersistenceService
{
    Task SaveNetworkDrivesAsync(HashSet<NetworkDriveDto> networkDrives);

    Task<HashSet<NetworkDriveDto>> GetNetworkDrivesAsync();

    Task<NetworkDriveDto> GetNetworkDriveAsync(Guid id);
}
