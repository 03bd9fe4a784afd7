/*
 * Holds the description of an operation mode and the details built from it, and merges legacy
 * dependency version limits into those details. OperationModeDescription is a positional record
 * whose Dependencies start as an empty dictionary. OperationModeDetails fills its properties in
 * its constructor. Its AddLegacyDependencies changes its own Dependencies and also the legacy
 * entry it finds.
 */
using SelreDor.UI.Akka.ValueObject;


namespace SelreDor.UI.Akka.Features.OperationMode.ValueObjects;

public sealed record OperationModeDescription(
    string Name,
    string DisplayName,
    string Version,
    string FileName,
    TimeSpan Timeout,
    TimeSpan DisplayTimeout,
    string Eula,
    string EulaHash,
    string Signature,
    string FileNameHash,
    string[] Packages) {
    /// <summary>
    /// Starts empty, so a description built with the positional constructor has an empty
    /// Dependencies rather than null.
    /// </summary>
    private IReadOnlyDictionary<string, Dependency> _Dependencies = new Dictionary<string, Dependency>();

    public IReadOnlyDictionary<string, Dependency> Dependencies {
        get => _Dependencies;
        set => _Dependencies = value;
    }

    public OperationModeDescription(
        string Name,
        string DisplayName,
        string Version,
        string FileName,
        TimeSpan Timeout,
        TimeSpan DisplayTimeout,
        string Eula,
        string EulaHash,
        string Signature,
        string FileNameHash,
        string[] Packages,
        IReadOnlyDictionary<string, Dependency> Dependencies) : this(Name, DisplayName, Version, FileName, Timeout, DisplayTimeout, Eula, EulaHash, Signature, FileNameHash, Packages) {
        // A null argument becomes an empty dictionary, so this constructor also leaves
        // Dependencies non-null.
        this.Dependencies = Dependencies ?? new Dictionary<string, Dependency>();
    }
}

public sealed record OperationModeDetails {
    public string Name { get; init; }

    public string DisplayName { get; init; }

    public string Version { get; init; }

    public string MetadataFileName { get; init; }

    public TimeSpan Timeout { get; init; }

    public TimeSpan DisplayTimeout { get; init; }

    public string License { get; init; }

    public string[] Packages { get; init; }

    public string Directory { get; init; }

    public IDictionary<string, Dependency> Dependencies { get; init; }

    public OperationModeDetails(string name, string displayName, string version, string metadataFileName, TimeSpan timeout, TimeSpan displayTimeout, string license, string[] packages, string directory, IDictionary<string, Dependency> dependencies) {

        Name = name;
        DisplayName = displayName;
        // A null or empty version becomes "0.0.0", which also sets the key GetNameVersion builds:
        // for example, name "A" with no version gives "A:0.0.0".
        if (string.IsNullOrEmpty(version)) {
            Version = "0.0.0";
        } else {
            Version = version;
        }
        MetadataFileName = metadataFileName;
        Timeout = timeout;
        DisplayTimeout = displayTimeout;
        License = license;
        Packages = packages;
        Directory = directory;
        Dependencies = dependencies ?? new Dictionary<string, Dependency>();
    }


    private string GetNameVersion() => $"{Name}:{Version}";

    /// <summary>
    /// Looks up the legacy entry keyed "Name:Version". A null or empty map leaves legacyDependency
    /// null, so nothing changes, and a non-empty map without that key returns early.
    /// </summary>
    public void AddLegacyDependencies(IDictionary<string, LegacyDependency> legacyDependencies) {
        LegacyDependency legacyDependency = null;

        if (legacyDependencies?.Count > 0) {
            if (!legacyDependencies.TryGetValue(GetNameVersion(), out legacyDependency)) {
                return;
            }
        }

        if (Dependencies?.Count > 0) {
            foreach (var newItem in Dependencies) {
                // For a key found in both, the legacy minimum and maximum versions overwrite the
                // new ones. The key is then removed from the legacy entry so the later loop does
                // not add it again.
                if (legacyDependency != null && legacyDependency.Dependencies.TryGetValue(newItem.Key, out var legacyItem)) {
                    newItem.Value.MinimumVersion = legacyItem.MinimumVersion;
                    newItem.Value.MaximumVersion = legacyItem.MaximumVersion;
                    legacyDependency.Dependencies.Remove(newItem.Key);
                }
            }
        }

        // Legacy dependencies with no match are added as they are; the removal above keeps Add
        // from meeting a key already present.
        if (legacyDependency != null) {
            foreach (var item in legacyDependency.Dependencies) {
                Dependencies.Add(item.Key, item.Value);
            }
        }
    }
}
