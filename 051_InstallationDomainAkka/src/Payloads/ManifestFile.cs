/*
 * Newtonsoft.Json model of a package manifest: version, download location, hash, dependency lists,
 * install and uninstall scripts, reboot and signature fields, with null properties left out on
 * write. SetBaseUrl rewrites the download url to point under a new base location. It changes the
 * top-level url if that is set, and otherwise the 64-bit architecture url.
 */
using Newtonsoft.Json;
using System.IO;
using System.Linq;

namespace InstallationDomain.Akka.Payloads;

public record ManifestFile
{
    [JsonProperty("version", NullValueHandling = NullValueHandling.Ignore)]
    public string? Version { get; set; }

    [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
    public string? Description { get; set; }

    [JsonProperty("url", NullValueHandling = NullValueHandling.Ignore)]
    public string? Url { get; set; }

    [JsonProperty("hash", NullValueHandling = NullValueHandling.Ignore)]
    public string? Hash { get; set; }

    [JsonProperty("architecture", NullValueHandling = NullValueHandling.Ignore)]
    public InstallerArchitecture? Architecture { get; set; }

    [JsonProperty("pre-install-dependencies", NullValueHandling = NullValueHandling.Ignore)]
    public string[]? PreInstallDeps { get; set; }

    [JsonProperty("post-install-dependencies", NullValueHandling = NullValueHandling.Ignore)]
    public string[]? PostInstallDeps { get; set; }

    [JsonProperty("pre_install", NullValueHandling = NullValueHandling.Ignore)]
    public string[]? PreInstall { get; set; }

    [JsonProperty("post_install", NullValueHandling = NullValueHandling.Ignore)]
    public string[]? PostInstall { get; set; }

    [JsonProperty("bin", NullValueHandling = NullValueHandling.Ignore)]
    public string[]? Bin { get; set; }

    [JsonProperty("installer", NullValueHandling = NullValueHandling.Ignore)]
    public Installer? Installer { get; set; }

    [JsonProperty("uninstaller", NullValueHandling = NullValueHandling.Ignore)]
    public Uninstaller? Uninstaller { get; set; }

    [JsonProperty("reboot", NullValueHandling = NullValueHandling.Ignore)]
    public string? Reboot { get; set; }

    [JsonProperty("signature", NullValueHandling = NullValueHandling.Ignore)]
    public string? Signature { get; set; }

    /// <summary>
    /// Mutates this instance in place and returns it so the call can be chained; if neither url is
    /// set, nothing changes.
    /// </summary>
    public ManifestFile SetBaseUrl(string baseUrl)
    {
        if (!string.IsNullOrWhiteSpace(Url))
        {
            // Keeps only the last two path segments after turning backslashes into slashes. For
            // example, C:\pkgs\app\app.zip becomes C:/pkgs/app/app.zip, splits into four parts and
            // yields app/app.zip; a url with a single segment is kept whole.
            var localPath = Url!.Replace('\\', '/')
                                .Split('/')
                                .TakeLast(2)
                                .Aggregate((aggregate, next) => aggregate + '/' + next);
            // Path.Combine inserts the platform directory separator when baseUrl lacks a trailing
            // one, so on Windows the join uses a backslash.
            Url = Path.Combine(baseUrl, localPath);
        }
        else if (!string.IsNullOrWhiteSpace(Architecture?.Bit64?.Url))
        {
            // Same two-segment trimming as above, reached only when the top-level url is blank.
            var localPath = Architecture.Bit64.Url!.Replace('\\', '/')
                                                .Split('/')
                                                .TakeLast(2)
                                                .Aggregate((aggregate, next) => aggregate + '/' + next);
            Architecture.Bit64.Url = Path.Combine(baseUrl, localPath);
        }
        return this;
    }
}
