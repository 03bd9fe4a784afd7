using System.Linq;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>List of software-modules currently installed on the device grouped according to their software module type.</summary>
public record SoftwareInstalledDetails : Ditto.Akka.DTO.Interface.ISoftwareInstalledDetails
{
    private readonly System.Collections.Generic.IReadOnlyDictionary<string, Ditto.Akka.DTO.Interface.ISoftwareModuleDetails> _software;

    /// <summary>List of software-modules currently installed on the device grouped according to their software module type.</summary>
    public SoftwareInstalledDetails(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, Ditto.Akka.DTO.Interface.ISoftwareModuleDetails>> software)
    {
        System.Collections.Generic.Dictionary<string, Ditto.Akka.DTO.Interface.ISoftwareModuleDetails> retVal = (software).ThrowIfNull(nameof(software)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        _software = new Ixdalin.Foundation.Collections.Generic.ReadOnlyDictionary<string, Ditto.Akka.DTO.Interface.ISoftwareModuleDetails>(retVal);
    }

    /// <summary>List of software-modules currently installed on the device.</summary>
    public System.Collections.Generic.IReadOnlyDictionary<string, Ditto.Akka.DTO.Interface.ISoftwareModuleDetails> Software { get => _software; }
}
