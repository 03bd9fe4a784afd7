using System;
using System.Collections.Generic;

using Akka.Hosting;

using Ixdalin.Foundation;

using DIP.Akka.Features.Hardware.DTO;
using DIP.Akka.Messages.Contract.Events;

namespace DIP.Akka.Features.Hardware.Messages.Events;

/// <summary>
/// A message indicating the DIP hardware drives were mapped
/// </summary>
public record MappedDIPHardwareDrives : MappedEventResult<Guid, IReadOnlyDictionary<string, DIPHardwareDriveDetails>, Exception>
{
    #region Public Constants

    /// <summary>
    /// Get Event topic
    /// </summary>
    public static readonly string TOPIC = nameof(MappedDIPHardwareDrives);

    #endregion Public Constants

    #region Public Constructors

    /// <summary>
    /// A message indicating the DIP hardware drives were mapped
    /// </summary>
    /// <param name="correlationId"></param>
    /// <param name="outcome"></param>
    public MappedDIPHardwareDrives(Guid correlationId, Result<IReadOnlyDictionary<string, DIPHardwareDriveDetails>, Exception> outcome) : base(correlationId, outcome)
    {
    }

    /// <summary>
    /// A message indicating the DIP hardware drives were mapped
    /// </summary>
    /// <param name="correlationId"></param>
    /// <param name="details"></param>
    public MappedDIPHardwareDrives(Guid correlationId, IReadOnlyDictionary<string, DIPHardwareDriveDetails> details) : this(correlationId, Result.Ok<IReadOnlyDictionary<string, DIPHardwareDriveDetails>>(details))
    {
    }

    /// <summary>
    /// A message indicating the DIP hardware drives were mapped
    /// </summary>
    /// <param name="correlationId"></param>
    /// <param name="ex"></param>
    public MappedDIPHardwareDrives(Guid correlationId, Exception ex) : this(correlationId, Result.Error<IReadOnlyDictionary<string, DIPHardwareDriveDetails>>(ex))
    {
    }

    #endregion Public Constructors
}
