using System;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;

/// <summary>
/// This class contains the software details to be processed during OTA update.
/// </summary>
public sealed record SoftwareDetails(
    string Name,
    string Version,
    string Group,
    string Type,
    string Patch
    );
