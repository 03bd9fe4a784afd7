using System.Collections.Immutable;
using InstallationDomain.Akka.Features.SoftwareComponents.Configurations;
using InstallationDomain.Akka.Features.SoftwareComponents.DTO;
using InstallationDomain.Akka.Features.SoftwareComponents.Services.Contract;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Services;

/// <inheritdoc />
public class ComponentsInstalledHandler : IComponentsInstalledHandler
{
    /// <inheritdoc />
    public IDictionary<string, ComponentDetails> MergeComponents(IEnumerable<KeyValuePair<string, ComponentDetails>> components, IEnumerable<KeyValuePair<string, ComponentDetails>> softwares)
    {
        // Either input being null yields an empty immutable dictionary. It is read-only, so a
        // caller that adds to the result gets a NotSupportedException.
        if (components == null || softwares == null) return ImmutableDictionary<string, ComponentDetails>.Empty;
        // Keys are compared ordinally here, so two component entries with exactly the same key
        // throw an ArgumentException.
        var packages = components.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        // Components win over softwares by key, ignoring case. With component "Viewer" and
        // software "viewer", only the component entry is kept.
        var uniqueSoftwares = softwares.Where(kvp => !packages.Keys.Any(key => key.Equals(kvp.Key, StringComparison.OrdinalIgnoreCase)));
        // Components come first, then the softwares that are left. Duplicate keys within softwares
        // still reach this ToDictionary and throw.
        return components.Concat(uniqueSoftwares).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
    }

    /// <inheritdoc />
    public IDictionary<string, ComponentDetails> FilterComponents(IEnumerable<KeyValuePair<string, ComponentDetails>> components, ComponentsOptions options)
    {
        // A null options or components argument yields an empty read-only dictionary instead of
        // throwing.
        if (options == null) return ImmutableDictionary<string, ComponentDetails>.Empty;
        if (components == null) return ImmutableDictionary<string, ComponentDetails>.Empty;

        // The original keys are kept; only entries whose details pass the check survive.
        return components.Where(kvp => AcceptableComponent(kvp.Value, options)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
    }
    
    /// <summary>
    /// Determines if a component is acceptable.
    /// </summary>
    /// <param name="component">The component to evaluate.</param>
    /// <param name="options">The components configuration options.</param>
    /// <returns>True if the component is acceptable, otherwise false.</returns>
    private bool AcceptableComponent(ComponentDetails component, ComponentsOptions options)
    {
        // A publisher match or a well-known name admits a component, but the management-software
        // check overrides both. Example: an accepted publisher whose name matches the alias is
        // still dropped.
        return (ComponentOwnerWanted(component.Owner, options.AcceptedPublishers) || WellKnowComponent(component.Name, options.WellKnowComponents)) && !ItsMy(component.Name, options);
    }

    /// <summary>
    /// Determines if the owner of a component is one of the owners we want.
    /// </summary>
    /// <param name="owner">The owner of the component.</param>
    /// <param name="Owners">The list of owners.</param>
    /// <returns>True if the owner is one of the owners.</returns>
    private bool ComponentOwnerWanted(string owner, IList<string> Owners)
    {
        // This is a case-insensitive substring test, so the entry "corp" matches owner "Big Corp
        // Inc.". A null owner never matches.
        return owner != null && Owners.Any(o => owner.Contains(o, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Determines if a component is a well-known app.
    /// </summary>
    /// <param name="name">The name of the component.</param>
    /// <param name="WellKnowApps">The list of well-known apps.</param>
    /// <returns>True if the component is a well-known app.</returns>
    private bool WellKnowComponent(string name, IList<string> WellKnowApps)
    {
        // This is a case-insensitive substring test on the name, and a null name never matches.
        return name != null && WellKnowApps.Any(app => name.Contains(app, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Determines if the component is our management software.
    /// </summary>
    /// <param name="name">The name of the component.</param>
    /// <param name="options">The components configuration options.</param>
    /// <returns>True if the component is our management software, otherwise false.</returns>
    private bool ItsMy(string name, ComponentsOptions options)
    {
        // A null name counts as management software, so nameless entries are always filtered out.
        // The alias must match the whole name ignoring case, while installer entries only need to
        // appear within it.
        return name == null || name.Equals(options.SystemManagementAlias, StringComparison.OrdinalIgnoreCase) || options.SystemManagementInstaller.Any(installerName => name.Contains(installerName, StringComparison.OrdinalIgnoreCase));
    }
}
