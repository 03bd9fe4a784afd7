/*
 * Empty abstract base for each feature's status; the derived classes add the JSON fields.
 */
namespace Ixdalin.Ditto.Akka.Payloads.Contract
{
    internal abstract class Status
    {
    }
}
