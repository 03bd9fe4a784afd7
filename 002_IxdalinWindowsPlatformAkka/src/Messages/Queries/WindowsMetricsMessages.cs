/*
 * Declares software, operating system and uptime queries and replies. The two public query records
 * can be built without arguments, which generates a fresh Guid. The software and operating system
 * replies wrap details or an exception in a Result, while the uptime reply carries a plain
 * TimeSpan.
 */
using Ixdalin.Foundation;

using System;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Queries;

public record MapSoftwareInfo(Guid RequesterId)
{
    /// <summary>
    /// Creates a new random RequesterId, so two queries built this way are never equal as records.
    /// </summary>
    public MapSoftwareInfo() : this(Guid.NewGuid())
    {
    }
}

public record MappedSoftwareInfo(Guid RequesterId, Result<DTO.Interface.ISoftwaresDetails, Exception> Info)
{
    /// <summary>
    /// Wraps successful software details in an Ok Result.
    /// </summary>
    public MappedSoftwareInfo(Guid requesterId, DTO.Interface.ISoftwaresDetails result)
        : this(requesterId, Result.Ok<DTO.Interface.ISoftwaresDetails, Exception>(result))
    {
    }

    /// <summary>
    /// Wraps a failure in an Error Result instead of details.
    /// </summary>
    public MappedSoftwareInfo(Guid requesterId, Exception error)
        : this(requesterId, Result.Error<DTO.Interface.ISoftwaresDetails, Exception>(error))
    {
    }
}


public record MappedOperationSystemInfo(Guid RequesterId, Result<DTO.Interface.IOperationSystemsDetails, Exception> Info)
{
    public MappedOperationSystemInfo(Guid requesterId, DTO.Interface.IOperationSystemsDetails result)
        : this(requesterId, Result.Ok<DTO.Interface.IOperationSystemsDetails, Exception>(result))
    {
    }

    public MappedOperationSystemInfo(Guid requesterId, Exception error)
        : this(requesterId, Result.Error<DTO.Interface.IOperationSystemsDetails, Exception>(error))
    {
    }
}

public record MapUpTimeInfo(Guid RequesterId)
{
    /// <summary>
    /// The parameterless form makes a new Guid for each query.
    /// </summary>
    public MapUpTimeInfo() : this(Guid.NewGuid())
    {
    }
}

/// <summary>
/// UpTimeInSeconds holds a TimeSpan, so callers read seconds through TotalSeconds.
/// </summary>
public record MappedUpTimeInfo(Guid RequesterId, TimeSpan UpTimeInSeconds);
