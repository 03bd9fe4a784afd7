/*
 * Extends the V1 operation-mode contract with a Dependencies map read from JSON. It carries those
 * dependencies into the OperationModeDescription it builds.
 */
using Newtonsoft.Json;

using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Contracts.V2;

public sealed record OperationModeDescriptionAttributes()
    : V1.OperationModeDescriptionAttributes
{
    /// <summary>
    /// Gets or sets dependencies between software packages.
    /// </summary>
    [JsonProperty("Dependencies")]
    public Dictionary<string, DependencyAttributes>? Dependencies { get; set; }

    /// <summary>
    /// A missing Dependencies map becomes an empty dictionary; each entry keeps its key and
    /// converts its value through ToDependency.
    /// </summary>
    public override OperationModeDescription ToOperationModeDescription() =>
        new(Name,
            DisplayName,
            Version,
            Filename,
            Timeout,
            DisplayTimeout,
            EULAFile,
            EULAFileHash,
            Signature,
            FileNameHash,
            Packages,
            (Dependencies ?? new Dictionary<string, DependencyAttributes>()).ToDictionary(dependency => dependency.Key, dependency => dependency.Value.ToDependency()));
}
