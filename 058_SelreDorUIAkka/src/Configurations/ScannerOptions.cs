/*
 * Configuration listing path fragments that make a scanned path count as invalid.
 */
using System.Linq;

namespace SelreDor.UI.Akka.Configurations;

/// <summary>
/// Scanning options
/// </summary>
public sealed class ScannerOptions
{
    public const string OPTIONS = "Scanner";

    public string[] IgnoredPaths { get; set; }

    /// <summary>
    /// A case-sensitive ordinal substring test against every entry: an entry "bin" marks
    /// "C:\cabinet\a.txt" invalid.
    /// </summary>
    public bool IsInvalidPath(string path) =>
        IgnoredPaths.Any(path.Contains);
}
