/*
 * Holds the name, version and publisher of one software entry.
 */
namespace Ixdalin.WindowsPlatform.Akka.DTO;

/// <summary>
/// Being a record, it has value equality, so entries with equal fields compare equal.
/// </summary>
public record SoftwareDetails(string Name, string Version, string Publisher);
