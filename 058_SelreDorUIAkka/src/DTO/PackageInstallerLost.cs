/*
 * Immutable record identifying a lost installer by name, version and path.
 */
namespace SelreDor.UI.Akka.DTO
{
    public record PackageInstallerLost(string PackageName, string Version, string FullPath);
}
