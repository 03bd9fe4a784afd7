namespace Ixdalin.Ditto.Akka.DTO.Interface;

/// <summary>
/// The Ditto protocol JSON text of one mapped message.
/// </summary>
public interface IPayload
{
    string Payload { get; }
}
