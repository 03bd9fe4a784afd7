/*
 * Holds the single field key, details, used by the GatewayService feature.
 */
namespace Ixdalin.Ditto.Akka.Features.GatewayService
{
    internal struct GatewayServiceKeys
    {
        public const string Details = "details";
    }
}
