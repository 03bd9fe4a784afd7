/*
 * Immutable record holding a provider ID and its state as a free-form string; the state is not
 * checked against any fixed set of values.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO
{
    public record ProviderStateDetails : IProviderStateDetails, IProviderID
    {
        private readonly string _providerID;
        private readonly string _state;
        
        public ProviderStateDetails(string providerID, string state)
        {
            _providerID = providerID;
            _state      = state;
        }

        public string ProviderID => _providerID;
        public string State      => _state;
    }
}
