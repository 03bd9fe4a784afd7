/*
 * Holds the name, version, license text and source link of a package, shown when the user confirms
 * its license before installing.
 */
namespace SelreDor.UI.Shared;

public sealed record ConfirmationLicenseViewModel(string SoftwareName, string SoftwareVersion, string SoftwareLicense, Uri SoftwareSource)
{
    /// <summary>
    /// The overload without a source leaves SoftwareSource null, so code that reads it must check
    /// for null.
    /// </summary>
    public static ConfirmationLicenseViewModel Create(string softwareName, string softwareVersion, string softwareLicense) =>
        new(softwareName, softwareVersion, softwareLicense, null!);
    public static ConfirmationLicenseViewModel Create(string softwareName, string softwareVersion, string softwareLicense, string softwareSource) =>
        new(softwareName, softwareVersion, softwareLicense, new Uri(softwareSource));
}
