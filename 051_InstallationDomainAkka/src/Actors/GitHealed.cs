using System.Collections.Immutable;
using InstallationDomain.Akka.Features.Hashing.Services.Contract;

namespace InstallationDomain.Akka.Actors;

/// <summary>
/// Represents a message that indicates that the Git configuration has been successfully healed
/// after detecting and correcting a malformed `.git/config` file.
/// </summary>
internal sealed record GitHealed();
