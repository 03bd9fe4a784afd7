/*
 * Empty abstract base for the value objects nested inside feature statuses.
 */
namespace Ixdalin.Ditto.Akka.Payloads.Contract
{
    internal abstract class DataType
    {
    }
}
