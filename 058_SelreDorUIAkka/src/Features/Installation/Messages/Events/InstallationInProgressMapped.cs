

/*
 * Immutable event record carrying a software name, version and status, with an optional
 * subcomponent name set by a second constructor.
 */
namespace SelreDor.UI.Akka.Features.Installation.Messages.Events;

public sealed record  InstallationInProgressMapped(string SoftwareName, string SoftwareVersion,string Status)
{
    public InstallationInProgressMapped(string softwareName, string softwareVersion, string status,string subComponentName) : this(softwareName, softwareVersion, status)
    {
        SubcomponentName = subComponentName;
    }
    /// <summary>
    /// Stays null when the three-argument primary constructor is used; record equality and ToString
    /// include it.
    /// </summary>
    public string SubcomponentName { get; init; }
}
