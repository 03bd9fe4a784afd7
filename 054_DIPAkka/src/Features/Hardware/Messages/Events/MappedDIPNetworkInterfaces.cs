using System;
using System.Collections.Generic;

using Akka.Hosting;

using Ixdalin.Foundation;

using DIP.Akka.Features.Hardware.DTO;
using DIP.Akka.Messages.Contract.Events;

namespace DIP.Akka.Features.Hardware.Messages.Events;

/// <summary>
/// A message indicating the DIP network interfaces were mapped
/// </summary>
public record MappedDIPNetworkInterfaces : MappedEventResult<Guid, IReadOnlyDictionary<string, DIPNetworkInterfaceDetails>, Exception>
{
    #region Public Constants

    /// <summary>
    /// Get Event topic
    /// </summary>
    public static readonly string TOPIC = nameof(MappedDIPNetworkInterfaces);

    #endregion Public Constants

    #region Public Constructors

    /// <summary>
    /// A message indicating the DIP network interfaces were mapped
    /// </summary>
    /// <param name="correlationId"></param>
    /// <param name="outcome"></param>
    public MappedDIPNetworkInterfaces(Guid correlationId, Result<IReadOnlyDictionary<string, DIPNetworkInterfaceDetails>, Exception> outcome) : base(correlationId, outcome)
    {
    }

    /// <summary>
    /// A message indicating the DIP network interfaces were mapped
    /// </summary>
    /// <param name="correlationId"></param>
    /// <param name="details"></param>
    public MappedDIPNetworkInterfaces(Guid correlationId, IReadOnlyDictionary<string, DIPNetworkInterfaceDetails> details) : this(correlationId, Result.Ok<IReadOnlyDictionary<string, DIPNetworkInterfaceDetails>>(details))
    {
    }

    /// <summary>
    /// A message indicating the DIP network interfaces were mapped
    /// </summary>
    /// <param name="correlationId"></param>
    /// <param name="ex"></param>
    public MappedDIPNetworkInterfaces(Guid correlationId, Exception ex) : this(correlationId, Result.Error<IReadOnlyDictionary<string, DIPNetworkInterfaceDetails>>(ex))
    {
    }

    #endregion Public Constructors
}
