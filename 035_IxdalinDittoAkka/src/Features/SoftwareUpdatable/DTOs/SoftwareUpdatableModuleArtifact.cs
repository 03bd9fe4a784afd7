namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;

using System.Collections.Generic;

/// <summary>
/// Class representing a software module's file artifact.
/// </summary>
public record SoftwareUpdatableModuleArtifact(string Filename, IReadOnlyDictionary<string, string> URL, string FileSHA256);
