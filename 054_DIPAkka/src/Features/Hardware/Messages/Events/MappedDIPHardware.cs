using System;

using Akka.Hosting;

using Ixdalin.Foundation;

using DIP.Akka.Features.Hardware.DTO;
using DIP.Akka.Messages.Contract.Events;

namespace DIP.Akka.Features.Hardware.Messages.Events;

/// <summary>
/// A message indicating the DIP hardware was mapped
/// </summary>
public record MappedDIPHardware : MappedEventResult<Guid, DIPHardwareDetails, Exception>
{
    #region Public Constants

    /// <summary>
    /// Get Event topic
    /// </summary>
    public static readonly string TOPIC = nameof(MappedDIPHardware);

    #endregion Public Constants

    #region Public Constructors

    /// <summary>
    /// A message indicating the DIP hardware was mapped
    /// </summary>
    /// <param name="correlationId"></param>
    /// <param name="outcome"></param>
    public MappedDIPHardware(Guid correlationId, Result<DIPHardwareDetails, Exception> outcome) : base(correlationId, outcome)
    {
    }

    /// <summary>
    /// A message indicating the DIP hardware was mapped
    /// </summary>
    /// <param name="correlationId"></param>
    /// <param name="details"></param>
    public MappedDIPHardware(Guid correlationId, DIPHardwareDetails details) : this(correlationId, Result.Ok<DIPHardwareDetails>(details))
    {
    }

    /// <summary>
    /// A message indicating the DIP hardware was mapped
    /// </summary>
    /// <param name="correlationId"></param>
    /// <param name="ex"></param>
    public MappedDIPHardware(Guid correlationId, Exception ex) : this(correlationId, Result.Error<DIPHardwareDetails>(ex))
    {
    }

    #endregion Public Constructors
}
