namespace SelreDor.UI.Akka.Features.Installation.ValueObjects
{
    /// <summary>
    /// Represents an (sub-)component of a package.
    /// </summary>
    /// <param name="Name"></param>
    /// <param name="Version"></param>
    public sealed record PackageElement(string Name, string Version);
}
