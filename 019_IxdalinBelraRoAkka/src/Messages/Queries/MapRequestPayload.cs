namespace Ixdalin.BelraRo.Akka.Messages.Queries;


/// <summary>
///     Query for map request payload info.
/// </summary>
public record MapRequestPayload
{
}
