namespace Ixdalin.SelreDor.SDK.Features.Software.DTOs;

/// <summary>
/// A software component that is provided by the software owner and can be deployed to user group(s) of certain device(s).
/// Can be a machine learning model, artifact, xward or any custom binary file. Multiple packages with the same name can co-exist as long as the versions differ.
/// Also known as system element.
/// </summary>
/// <param name="Name">Name of the node/component of the package.</param>
/// <param name="Version">Version of the node/component.</param>
public record PackageElement(string Name, string Version) { }
