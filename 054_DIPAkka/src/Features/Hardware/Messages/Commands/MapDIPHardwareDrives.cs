using System;

using DIP.Akka.Messages.Contract;

namespace DIP.Akka.Features.Hardware.Messages.Commands;

/// <summary>
/// A message requesting the Hardware drive details
/// </summary>
/// <param name="correlationId"></param>
public record MapDIPHardwareDrives(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    #region Public Constants

    /// <summary>
    /// Get command topic
    /// </summary>
    public static readonly string TOPIC = nameof(MapDIPHardwareDrives);

    #endregion Public Constants
}
