/*
 * Combines a dictionary of installed components with a dictionary of installed software, then
 * narrows the result to the entries an options object selects. MergeComponents keeps every
 * component and adds software only under keys not already present, ignoring case, converting each
 * entry to a component DTO. FilterComponents keeps entries whose owner or name matches the options
 * and drops those matching the service's own alias or installer names. Both build fresh
 * dictionaries and return an empty one when an input is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.DTO.Interface;

namespace InstallationDomain.Akka.Services.Contract
{
    public class ComponentsInstalledService : IComponentsInstalledService
    {
        public IEnumerable<KeyValuePair<string, IComponentDetails>> MergeComponents(IReadOnlyDictionary<string, IComponentDetails> components, IReadOnlyDictionary<string, ISoftwareDetails> softwares)
        {
            var mergedComponents = new Dictionary<string, IComponentDetails>();

            // Either input being null yields an empty result, even when the other one holds
            // entries.
            if (components == null || softwares == null)
            {
                return mergedComponents;
            }

            foreach (var component in components)
            {
                mergedComponents.Add(component.Key, component.Value);
            }

            foreach (var soft in softwares)
            {
                // The lookup ignores case but the dictionary does not, so a software key "foo" is
                // skipped when a component "Foo" exists. Among software keys that differ only in
                // case, the first one seen wins.
                if (!mergedComponents.Keys.Any((key) => key.Equals(soft.Key, StringComparison.OrdinalIgnoreCase)))
                {
                    mergedComponents.Add(soft.Key, ConvertToComponentDTO(soft.Value));
                }
            }

            return mergedComponents;
        }

        public IEnumerable<KeyValuePair<string, IComponentDetails>> FilterComponents(IEnumerable<KeyValuePair<string, IComponentDetails>> components, ComponentsOptions options)
        {
            var selectedComponents = new Dictionary<string, IComponentDetails>();

            if (options == null)
            {
                return selectedComponents;
            }

            if (components == null)
            {
                return selectedComponents;
            }

            components.ForEach(component =>
            {
                if (SelectComponent(component.Value, options))
                {
                    selectedComponents.Add(component.Key, component.Value);
                }
            });

            return selectedComponents;
        }

        private bool SelectComponent(IComponentDetails component, ComponentsOptions options)
        {
            // A component is kept when it passes either the publisher test or the name test, but a
            // match in ItsMy always excludes it.
            return (ComponentOwnerWanted(component.Owner, options.AcceptedPublishers) || WellKnowComponent(component.Name, options.WellKnowComponents)) && !ItsMy(component.Name, options);
        }

        private bool ComponentOwnerWanted(string? owner, IList<string> Owners)
        {
            // Matching is a case-insensitive substring test, so owner "Abc Corp" passes with an
            // accepted entry "abc".
            return owner != null && Owners.Any((o) => owner.Contains(o, StringComparison.OrdinalIgnoreCase));
        }

        private bool WellKnowComponent(string? name, IList<string> WellKnowApps)
        {
            return name != null && WellKnowApps.Any((app) => name.Contains(app, StringComparison.OrdinalIgnoreCase));
        }

        private bool ItsMy(string? name, ComponentsOptions options)
        {
            // A null name counts as a match, so components without a name are always filtered out.
            return name == null || name.Equals(options.SystemManagementAlias, StringComparison.OrdinalIgnoreCase)
                                || options.SystemManagementInstaller.Any((installerName) => name.Contains(installerName, StringComparison.OrdinalIgnoreCase));
        }

        private IComponentDetails ConvertToComponentDTO(ISoftwareDetails software)
        {
            return new ComponentDetails(software.Name, software.Version, software.Publisher);
        }
    }
}
