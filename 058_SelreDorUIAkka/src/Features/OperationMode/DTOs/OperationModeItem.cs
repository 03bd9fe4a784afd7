/*
 * Holds an operation mode's metadata as an immutable record, with helpers that look up, filter and
 * check its named dependencies. Lookups return false when the dependency map is null, and the
 * operating-system check combines a name lookup with parsing a version string.
 */
using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Features.OperationMode.DTOs
{
  public sealed record OperationModeItem(
    string Name,
    string DisplayName,
    string Version,
    TimeSpan Timeout,
    TimeSpan DisplayTimeout,
    string MetadataFileName,
    string FullPath,
    string License,
    IEnumerable<string> Packages,
    IReadOnlyDictionary<string, Dependency> Dependencies)
  {
    public bool GetDependency(string dependencyName, out Dependency? dependency)
    {
      if (this.Dependencies is not null)
        return this.Dependencies.TryGetValue(dependencyName, out dependency);

      dependency = null;
      return false;
    }

    public bool GetDependency(IEnumerable<string> dependencyName, out Dependency? dependency)
    {
      var returnValue = false;
      dependency = null;

      if (this.Dependencies is not null)
      {
        // The match is the first dictionary entry, in enumeration order, whose key is in the given
        // names, compared case-sensitively. When nothing matches, FirstOrDefault yields a default
        // pair whose Value is null, which the next check relies on.
        var firstMatch = this.Dependencies
        .FirstOrDefault(x => dependencyName.Contains(x.Key));

        if (firstMatch.Value is not null)
        {
          dependency = firstMatch.Value;
          returnValue = true;
        }
      }
      return returnValue;

    }

    /// <summary>
    /// Keys are removed case-insensitively, so "Linux" also drops "linux", and a new dictionary is
    /// returned.
    /// </summary>
    public IReadOnlyDictionary<string, Dependency> GetFilteredDependencies(IEnumerable<string> removeDependencies)
      => this.Dependencies
        .Where(x => !removeDependencies.Contains(x.Key, StringComparer.InvariantCultureIgnoreCase))
        .ToDictionary(x => x.Key, x => x.Value);


    public bool ValidateOperativeSystem(IEnumerable<string> operativeSystem, string operativeSystemVersion)
    {
      // This is true only when a name matches, the version string parses (such as "10.0.19041"),
      // and that dependency's Validate returns false for it; otherwise it is false.
      return this.GetDependency(operativeSystem, out Dependency? dependency) && System.Version.TryParse(operativeSystemVersion, out var currentOperationSystemVersion) ? !dependency!.Validate(currentOperationSystemVersion) : false;
    }
  }
}
