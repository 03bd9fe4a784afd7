using System.Text.Json.Serialization;

namespace InstallationDomain.Akka.Features.Installation.DTO;

/// <summary>
///     Class to serialize component module information
/// </summary>
/// <param name="ComponentName">The name of the component</param>
/// <param name="ComponentVersion">The version of the component</param>
/// <param name="ComponentDisplayName">The display name of the component</param>
/// <param name="ComponentSizeInMB">The size of the component in megabytes</param>
public sealed record ComponentModule(string ComponentName, string ComponentVersion, string ComponentDisplayName,
    int? ComponentSizeInMB = default);
