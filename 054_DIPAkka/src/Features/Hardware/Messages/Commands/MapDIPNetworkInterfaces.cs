using System;

using DIP.Akka.Messages.Contract;

namespace DIP.Akka.Features.Hardware.Messages.Commands;

/// <summary>
/// A message requesting the network interface details
/// </summary>
/// <param name="correlationId"></param>
public record MapDIPNetworkInterfaces(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    #region Public Constants

    /// <summary>
    /// Get command topic
    /// </summary>
    public static readonly string TOPIC = nameof(MapDIPNetworkInterfaces);

    #endregion Public Constants
}
