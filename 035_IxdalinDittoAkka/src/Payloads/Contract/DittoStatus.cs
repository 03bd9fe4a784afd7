/*
 * Empty base type for the status section of a function block's properties.
 */
namespace Ixdalin.Ditto.Akka.Payloads.Contract;

internal abstract class DittoStatus
{
}
