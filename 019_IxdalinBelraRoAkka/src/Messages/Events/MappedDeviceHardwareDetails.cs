namespace Ixdalin.BelraRo.Akka.Messages.Events;

using DTO;
using Foundation;
using System;

/// <summary>
///     Event for mapped device hardware details.
/// </summary>
public record MappedDeviceHardwareDetails
{
    /// <summary>
    /// Carried with the result so a reply can be matched to the request that caused it.
    /// </summary>
    private readonly Guid _requestorId;

    /// <summary>
    /// Holds either the details or the exception, never both.
    /// </summary>
    private readonly Result<DeviceHardwareDetails, Exception> _result;

    /// <summary>
    ///     Ctor.
    /// </summary>
    /// <param name="requestorId">
    ///     Requestor id.
    /// </param>
    /// <param name="info">
    ///     Result info.
    /// </param>
    public MappedDeviceHardwareDetails(Guid requestorId, Result<DeviceHardwareDetails, Exception> info)
    {
        // The other two constructors chain here, so the success and error forms set their fields
        // the same way.
        _requestorId = requestorId;
        _result = info;
    }

    /// <summary>
    ///     Ctor.
    ///     Success case.
    /// </summary>
    /// <param name="requestorId">
    ///     Requestor id.
    /// </param>
    /// <param name="details">
    ///     Result info.
    /// </param>
    public MappedDeviceHardwareDetails(Guid requestorId, DeviceHardwareDetails details)
        : this(requestorId, Result.Ok(details)) { }

    /// <summary>
    ///     Ctor.
    /// </summary>
    /// <param name="requestorId">
    ///     Requestor id.
    /// </param>
    /// <param name="ex">
    ///     Unexpected error.
    /// </param>
    public MappedDeviceHardwareDetails(Guid requestorId, Exception ex)
        : this(requestorId, Result.Error<DeviceHardwareDetails>(ex)) { }

    /// <summary>
    ///     Requestor id.
    /// </summary>
    public Guid RequestorId => _requestorId;

    /// <summary>
    ///     Result info.
    /// </summary>
    public Result<DeviceHardwareDetails, Exception> Info => _result;
}
