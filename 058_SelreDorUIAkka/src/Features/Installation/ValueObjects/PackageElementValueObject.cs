/*
 * Immutable name-and-version string pair with value equality, as a sealed record.
 */
namespace SelreDor.UI.Akka.Features.Installation.ValueObjects;

public sealed record PackageElementValueObject(string Name, string Version);
