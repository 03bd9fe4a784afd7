using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>
/// DTO for a Ditto Payload implementing the IPayload interface.
/// </summary>
public record DittoPayload : IPayload
{
    public DittoPayload(string payload)
    {
        // Stored as given; the text is neither parsed nor checked for null.
        Payload = payload;
    }

    public string Payload { get; }
}
