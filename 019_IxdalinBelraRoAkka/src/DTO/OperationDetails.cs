/*
 * Immutable record pairing a topic with a message body, both strings stored as given.
 */
using Ixdalin.BelraRo.Akka.DTO.Interface;

namespace Ixdalin.BelraRo.Akka.DTO;

public record OperationDetails : IOperationDetails
{
    public OperationDetails(string topic, string body)
    {
        Topic = topic;
        Body  = body;
    }

    public string Topic { get; }

    public string Body { get; }
}
