/*
 * Immutable name and version pair, with the version kept as plain text.
 */
using JetBrains.Annotations;

// ReSharper disable InconsistentNaming

namespace SelreDor.UI.Akka.Features.SoftwarePackages.DTOs;

[UsedImplicitly]
public sealed record PackageItem(string Name, string Version);
