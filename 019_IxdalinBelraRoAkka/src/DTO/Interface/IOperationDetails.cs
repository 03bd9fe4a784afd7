/*
 * Read-only pair of a topic string and a body string.
 */
namespace Ixdalin.BelraRo.Akka.DTO.Interface
{
    public interface IOperationDetails
    {
        string Topic { get; }

        string Body { get; }
    }
}
