/*
 * Defines query/reply pairs for hardware, drive and network interface data. The queries are
 * internal, so only this assembly can build them. Each reply echoes the query's Guid and wraps
 * either the details or an exception in a Result, with one convenience constructor for each
 * outcome.
 */
using Ixdalin.Foundation;

using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

using System;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Queries;

internal record MapHardwareInfo(Guid RequesterId);

public record MappedHardwareInfo(Guid RequesterId, Result<IHardwareDetails, Exception> Info)
{
    /// <summary>
    /// Success path, used by the actor's handlers to wrap details in an Ok Result.
    /// </summary>
    public MappedHardwareInfo(Guid requesterId, IHardwareDetails result)
        : this(requesterId, Result.Ok<IHardwareDetails, Exception>(result))
    {
    }

    /// <summary>
    /// Failure path, used by ReportException to wrap the exception that triggered a restart.
    /// </summary>
    public MappedHardwareInfo(Guid requesterId, Exception error)
        : this(requesterId, Result.Error<IHardwareDetails, Exception>(error))
    {
    }
}

#region WindowsHardware
/// <summary>
/// Like MapHardwareInfo, this query record carries only the requester Guid.
/// </summary>
internal record MapHardwareDrivesInfo(Guid RequesterId);

public record MappedHardwareDrivesInfo(Guid RequesterId, Result<IHardwareDrivesDetails, Exception> Info)
{
    public MappedHardwareDrivesInfo(Guid requesterId, IHardwareDrivesDetails result)
        : this(requesterId, Result.Ok<IHardwareDrivesDetails, Exception>(result))
    {
    }

    public MappedHardwareDrivesInfo(Guid requesterId, Exception error)
        : this(requesterId, Result.Error<IHardwareDrivesDetails, Exception>(error))
    {
    }
}
internal record MapNetworkInterfacesInfo(Guid RequesterId);

public record MappedNetworkInterfacesInfo(Guid RequesterId, Result<INetworkInterfacesDetails, Exception> Info)
{
    public MappedNetworkInterfacesInfo(Guid requesterId, INetworkInterfacesDetails result)
        : this(requesterId, Result.Ok<INetworkInterfacesDetails, Exception>(result))
    {
    }

    public MappedNetworkInterfacesInfo(Guid requesterId, Exception error)
        : this(requesterId, Result.Error<INetworkInterfacesDetails, Exception>(error))
    {
    }
}
#endregion
