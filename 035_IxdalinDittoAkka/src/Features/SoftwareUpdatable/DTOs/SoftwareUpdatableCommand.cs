using Ixdalin.Ditto.Akka.DTOs.Contract;
using System.Collections.Generic;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;

/// <summary>
/// Ditto payload for Software update request.
/// </summary>
public record SoftwareUpdatableCommand(string Path, string CorrelationID, IReadOnlyCollection<SoftwareUpdatableModule> SoftwareModules) : IDittoData;
