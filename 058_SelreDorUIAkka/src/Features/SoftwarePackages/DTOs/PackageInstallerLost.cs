using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.DTOs;

/// <summary>
/// PackageInstaller information for deployment
/// </summary>
/// <param name="PackageName">Name of package</param>
/// <param name="Version">Version of package.</param>
/// <param name="FullPath">FullPath to the Software Package.</param>
public sealed record PackageInstallerLost(string PackageName,
						string Version,
						string FullPath);
