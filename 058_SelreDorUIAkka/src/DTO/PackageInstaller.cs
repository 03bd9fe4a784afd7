/*
 * Immutable record of an installer package's name, version, paths, timeout and license.
 */
namespace SelreDor.UI.Akka.DTO
{
    public record PackageInstaller(string PackageName, string ComponentName, string Version, string MetadataFilePath, TimeSpan Timeout, string FullPath, string License);
}
