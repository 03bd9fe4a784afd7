using System.Collections.Generic;
using InstallationDomain.Akka.DTO.Interface;
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace InstallationDomain.Akka.Services.Contract;

/// <summary>
/// Merges the Scoop components with the Windows software and keeps those the options accept; written from
/// ComponentsInstalledService and ComponentsInstalledActor.
/// </summary>
public interface IComponentsInstalledService
{
    IEnumerable<KeyValuePair<string, IComponentDetails>> MergeComponents(IReadOnlyDictionary<string, IComponentDetails> components, IReadOnlyDictionary<string, ISoftwareDetails> softwares);

    IEnumerable<KeyValuePair<string, IComponentDetails>> FilterComponents(IEnumerable<KeyValuePair<string, IComponentDetails>> components, ComponentsOptions options);
}
