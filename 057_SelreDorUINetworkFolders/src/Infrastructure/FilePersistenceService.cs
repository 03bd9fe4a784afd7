/*
 * Stores the network drive list as one JSON array in a fixed file, using Newtonsoft.Json in both
 * directions. A one-slot SemaphoreSlim guards every public method, so reads and saves on this
 * instance run one at a time, and ReadNetworkDrivesAsync relies on its callers holding it. Each
 * get deserializes a new set from disk, and each save overwrites the whole file with the given
 * set.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Abstractions.DTOs;
using Newtonsoft.Json;

namespace SelreDor.UI.NetworkFolders.Infrastructure;

[ExcludeFromCodeCoverage]
internal sealed class FilePersistenceService : IPersistenceService
{
    private const string FILE_NAME = @"C:\ProgramData\Ixdalin\SelreDorService\NetworkFolders.json";
    private readonly IFile _file;
    private readonly SemaphoreSlim _lock;

    public FilePersistenceService(IFile file)
    {
        _file = file;
        _lock = new SemaphoreSlim(1, 1);
    }

    public async Task<NetworkDriveDto?> GetNetworkDriveAsync(Guid id)
    {
        await _lock.WaitAsync();
        try
        {
            var networkDrives = await ReadNetworkDrivesAsync();
            // SingleOrDefault returns null when no entry matches and throws if two entries share
            // the id.
            return networkDrives.SingleOrDefault(x => x.Id.Equals(id));
        }
        finally
        {
            _lock.Release();
        }
    }

    public async Task<HashSet<NetworkDriveDto>> GetNetworkDrivesAsync()
    {
        await _lock.WaitAsync();
        try
        {
            var networkDrives = await ReadNetworkDrivesAsync();
            return networkDrives;
        }
        finally
        {
            _lock.Release();
        }
    }

    public async Task SaveNetworkDrivesAsync(HashSet<NetworkDriveDto> networkDrives)
    {
        await _lock.WaitAsync();
        try
        {
            // FileMode.Create truncates an existing file or creates a new one; the containing
            // folder is not created here.
            await using var stream = new FileStream(FILE_NAME, FileMode.Create, FileAccess.Write, FileShare.None);
            await using var writer = new StreamWriter(stream);
            var networkDrivesJson = JsonConvert.SerializeObject(networkDrives);
            await writer.WriteAsync(networkDrivesJson);
        }
        finally
        {
            _lock.Release();
        }
    }

    private async Task<HashSet<NetworkDriveDto>> ReadNetworkDrivesAsync()
    {
        // A missing file is treated as an empty list rather than an error.
        if (!_file.Exists(FILE_NAME))
        {
            return [];
        }

        await using var stream = new FileStream(FILE_NAME, FileMode.Open, FileAccess.Read, FileShare.None);
        using var reader = new StreamReader(stream);
        var networkFoldersJson = await reader.ReadToEndAsync();
        // JSON of null deserializes to null, which the ?? turns into an empty set.
        var networkDrives = JsonConvert.DeserializeObject<HashSet<NetworkDriveDto>>(networkFoldersJson) ?? [];
        return networkDrives;
    }
}
