/*
 * Sealed positional record with value equality, holding an operating system's name, version, build
 * number and patch level as strings.
 */
using System;
namespace Ixdalin.BelraRo.Akka.Features.Software.DTOs;
public sealed record OperationSystemDetails(
    string Name,
    string Version,
    string BuildNumber,
    string PatchLevel
);
