/*
 * Positional record pairing a locking code with product family, subfamily, manufacturer, model,
 * and major, minor, patch and build fields, all kept as strings.
 */
namespace Ixdalin.BelraRo.Akka.Features.Software.DTOs;
public record PackageLicenseDetails(
     string LockingCode,
     string ProductFamily,
     string ProductSubFamily,
     string Manufacturer,
     string Model,
     string Major,
     string Minor,
     string Patch,
     string Build
);
