/*
 * Contract for combining two string-keyed sets of component details into one dictionary, and for
 * filtering such a set by ComponentsOptions.
 */
using InstallationDomain.Akka.Features.SoftwareComponents.Configurations;
using InstallationDomain.Akka.Features.SoftwareComponents.DTO;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Services.Contract;

public interface IComponentsInstalledHandler
{    
    IDictionary<string, ComponentDetails> MergeComponents(IEnumerable<KeyValuePair<string, ComponentDetails>> components, IEnumerable<KeyValuePair<string, ComponentDetails>> softwares);
    IDictionary<string, ComponentDetails> FilterComponents(IEnumerable<KeyValuePair<string, ComponentDetails>> components, ComponentsOptions options);
}
