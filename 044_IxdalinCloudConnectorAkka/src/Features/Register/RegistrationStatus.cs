/*
 * Fixed set of registration states, each pairing a numeric value and name with a description and a
 * Success flag. The private constructor builds only the four static instances.
 */
using Ixdalin.Foundation;

namespace Ixdalin.CloudConnector.Akka.Features.Register;

/// <summary>
/// An enumeration that represents the registration status of a device in Cloud Connector.
/// </summary>
public class RegistrationStatus : EnumerationWithDescription
{
    /// <summary>
    /// This public parameterless constructor leaves Success at its default of false.
    /// </summary>
    public RegistrationStatus()
    {
    }

    private RegistrationStatus(int value, string name, bool success, string description) : base(value, name,
        description)
    {
        Success = success.ThrowIfNull(nameof(success));
    }

    /// <summary>
    /// Only REGISTERED (value 3) sets this to true, and values 0 to 2 are all failure or not-yet
    /// states.
    /// </summary>
    public bool Success { get; }

    public static readonly RegistrationStatus UNKNOWN =
        new RegistrationStatus(0, nameof(UNKNOWN), false,
            "Current registration status of Cloud Connector was not recognized.");

    public static readonly RegistrationStatus CLOUD_CONNECTOR_DOWN =
        new RegistrationStatus(1, nameof(CLOUD_CONNECTOR_DOWN), false, "Cloud Connector is not available");

    public static readonly RegistrationStatus NOT_REGISTERED = new RegistrationStatus(2, nameof(NOT_REGISTERED), false,
        "Cloud Connector is not registered to any Remote Portal.");

    public static readonly RegistrationStatus REGISTERED =
        new RegistrationStatus(3, nameof(REGISTERED), true, "Cloud Connector is registered on a Remote Portal instance.");
}
