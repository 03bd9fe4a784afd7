/*
 * Defines the messages for deleting and unmapping network drives. RemoveNetworkDrive carries a
 * drive id and token, and TryUnmapNetworkDrives carries drive letters. NetworkDriveRemoved is a
 * bus message announcing a completed removal. The two reply records carry no data and are exposed
 * as one shared instance each.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;

internal sealed record RemoveNetworkDrive(Guid Id, CancellationToken CancellationToken);

internal sealed record NetworkDriveRemoved : IMessage
{
    private static NetworkDriveRemoved? _instance;

    private NetworkDriveRemoved()
    {
    }

    /// <summary>
    /// The private constructor makes Instance the only source, and the instance is created on first
    /// read.
    /// </summary>
    public static NetworkDriveRemoved Instance => _instance ??= new NetworkDriveRemoved();
}

internal sealed record TryUnmapNetworkDrives(IEnumerable<DriveLetter> DriveLetters);

internal sealed record NetworkDrivesUnmapped
{
    private static NetworkDrivesUnmapped? _instance;

    private NetworkDrivesUnmapped()
    {
    }

    public static NetworkDrivesUnmapped Instance => _instance ??= new NetworkDrivesUnmapped();
}
