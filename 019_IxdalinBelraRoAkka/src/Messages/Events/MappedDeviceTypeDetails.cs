/*
 * Immutable event pairing a requester's Guid with the outcome of a device type lookup, where
 * success and failure travel together in one Result of DeviceType or Exception.
 */
using Ixdalin.Foundation;
using Ixdalin.BelraRo.Akka.DTO;

namespace Ixdalin.BelraRo.Akka.Messages.Events;
public record MappedDeviceTypeDetails
{
    private readonly Guid _requestorId;
    private readonly Result<DeviceType, Exception> _info;

    public MappedDeviceTypeDetails(Guid requestorId, Result<DeviceType, Exception> info)
    {
        _requestorId = requestorId;
        _info = info;
    }

    /// <summary>
    /// The two overloads below wrap a DeviceType as Ok or an Exception as Error, then defer to the
    /// main constructor.
    /// </summary>
    public MappedDeviceTypeDetails(Guid requestorId, DeviceType deviceType)
        : this(requestorId, Result.Ok<DeviceType>(deviceType)) { }

    public MappedDeviceTypeDetails(Guid requestorId, Exception ex)
        : this(requestorId, Result.Error<DeviceType>(ex)) { }

    public Guid RequestorId
    {
        get { return _requestorId; }
    }

    public Result<DeviceType, Exception> Info
    {
        get { return _info; }
    }
}
