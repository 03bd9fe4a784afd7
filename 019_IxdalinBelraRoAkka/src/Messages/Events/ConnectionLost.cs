namespace Ixdalin.BelraRo.Akka.Messages.Events;

/// <summary>
///     Event for connection lost.
/// </summary>
public record ConnectionLost
{
}
