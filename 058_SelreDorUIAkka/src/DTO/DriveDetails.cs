namespace SelreDor.UI.Akka.DTO;

/// <summary>
/// Represents the drive details.
/// </summary>
public record DriveDetails
{
    /// <param name="name">Name of the drive.</param>
    /// <param name="driveType">Type of the drive.</param>
    public DriveDetails(string name, string driveType)
    {
        // Both strings are stored as given. Null or empty values are not rejected.
        Name = name;
        DriveType = driveType;
    }

    public string Name { get; }

    public string DriveType { get; }
}
