using InstallationDomain.Akka.Features.SoftwareComponents.Services.Contract;
using Ixdalin.Foundation.Akka.Events;

namespace InstallationDomain.Akka.Actors;

/// <summary>
/// Represents a request to heal the Git configuration within the Scoop installation process.
/// This message is used to repair malformed Git configurations, ensuring the consistency
/// and reliability of Git operations during installation.
/// </summary>
internal sealed record HealGit()
{
    /// <summary>
    /// A single 30-second span, shared by every HealGit request through this static field.
    /// </summary>
    public static TimeSpan Timeout = TimeSpan.FromSeconds(30);
}
