/*
 * Event naming an installed package, its component and its version; Visible defaults to true.
 */
namespace SelreDor.UI.Akka.Messages.Event;

public sealed record SoftwarePackageInstalled(
    string PackageName,
    string ComponentName,
    string SoftwareVersion,
    bool Visible = true);
