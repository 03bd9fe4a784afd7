/*
 * Immutable record holding a provider ID and its ping time; DateTimeOffset keeps the sender's UTC
 * offset along with the instant.
 */
using System;
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO
{
    public record ProviderPingDetails : IProviderPingDetails, IProviderID
    {
        private readonly string         _providerID;
        private readonly DateTimeOffset _ping;

        public ProviderPingDetails(string providerID, DateTimeOffset ping)
        {
            _providerID = providerID;
            _ping       = ping;
        }

        public string         ProviderID => _providerID;
        public DateTimeOffset Ping       => _ping;
    }
}
