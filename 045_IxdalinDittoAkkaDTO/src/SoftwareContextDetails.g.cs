using System.Linq;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>Software-Module provisioning settings which are synchronized to the highest hierarchy level of the Things components which support software management.</summary>
public record SoftwareContextDetails : Ditto.Akka.DTO.Interface.ISoftwareContextDetails
{
    private readonly System.Collections.Generic.IReadOnlyDictionary<string, Ditto.Akka.DTO.Interface.ISoftwareModuleDetails> _software;

    /// <summary>Software-Module provisioning settings which are synchronized to the highest hierarchy level of the Things components which support software management.</summary>
    public SoftwareContextDetails(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, Ditto.Akka.DTO.Interface.ISoftwareModuleDetails>> software)
    {
        System.Collections.Generic.Dictionary<string, Ditto.Akka.DTO.Interface.ISoftwareModuleDetails> retVal = (software).ThrowIfNull(nameof(software)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        _software = new Ixdalin.Foundation.Collections.Generic.ReadOnlyDictionary<string, Ditto.Akka.DTO.Interface.ISoftwareModuleDetails>(retVal);
    }

    /// <summary>Provisioning settings of software modules which are needed for software management process. Grouped according to their software module types.</summary>
    public System.Collections.Generic.IReadOnlyDictionary<string, Ditto.Akka.DTO.Interface.ISoftwareModuleDetails> Software { get => _software; }
}
