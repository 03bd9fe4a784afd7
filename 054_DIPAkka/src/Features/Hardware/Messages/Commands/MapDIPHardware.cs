using System;

using DIP.Akka.Messages.Contract;

namespace DIP.Akka.Features.Hardware.Messages.Commands;

/// <summary>
/// A message requesting the Hardware details
/// </summary>
/// <param name="correlationId"></param>
public record MapDIPHardware(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    #region Public Constants

    /// <summary>
    /// Get command topic
    /// </summary>
    public static readonly string TOPIC = nameof(MapDIPHardware);

    #endregion Public Constants
}
