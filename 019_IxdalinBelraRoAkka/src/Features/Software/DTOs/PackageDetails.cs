/*
 * Positional record describing one package by name, version, publisher and type, with equality by
 * value.
 */
using System;
namespace Ixdalin.BelraRo.Akka.Features.Software.DTOs;
public record PackageDetails(
    string Name,
    string Version,
    string Publisher,
    string Type
);
