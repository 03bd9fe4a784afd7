/*
 * Event record carrying either one app's details or the exception that stopped them, tagged with a
 * requestor id; the constructors without an id generate a fresh Guid, so those events cannot be
 * matched to an earlier request by id.
 */
namespace Scoop.Akka.Messages.Events;

using System;
using Ixdalin.Foundation;
using Scoop.Akka.DTO.Interface;

public record MappedAppInfo
{
    /// <summary>
    /// The topic name is the type name, "MappedAppInfo".
    /// </summary>
    public static readonly string Topic = nameof(MappedAppInfo);

    public MappedAppInfo(Guid requestorId, Result<IAppDetails, Exception> info)
    {
        RequestorId = requestorId;
        Info = info;
    }

    public MappedAppInfo(Guid requestorId, IAppDetails app)
        : this(requestorId, Result.Ok<IAppDetails>(app))
    {
    }

    public MappedAppInfo(Guid requestorId, Exception ex)
        : this(requestorId, Result.Error<IAppDetails>(ex))
    {
    }

    public MappedAppInfo(IAppDetails app)
        : this(Guid.NewGuid(), Result.Ok<IAppDetails>(app))
    {
    }

    public MappedAppInfo(Exception ex)
        : this(Guid.NewGuid(), Result.Error<IAppDetails>(ex))
    {
    }

    public Guid RequestorId { get; }

    public Result<IAppDetails, Exception> Info { get; }
}
