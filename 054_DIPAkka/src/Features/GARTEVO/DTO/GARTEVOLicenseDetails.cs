/*
 * An immutable record of parsed licence fields, with version numbers as integers.
 */
namespace DIP.Akka.Features.GARTEVO.DTO;

public record GARTEVOLicenseDetails(
    string LockingCode,
    string ProductFamily,
    string ProductSubFamily,
    int Major,
    int Minor,
    int Build,
    int Revision,
    int MajorRevision,
    int MinorRevision,
    string Manufacturer,
    string Model);
