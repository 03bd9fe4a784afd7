/*
 * Immutable positional record holding a component's name, version, file artifacts and timeout.
 */
namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;

using System;
using System.Collections.Generic;

public record SoftwareUpdatableModule(string ComponentName, string ComponentVersion, IReadOnlyCollection<SoftwareUpdatableModuleArtifact> Artifacts, TimeSpan Timeout);
