using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka;

/// <summary>
///     A list of supported <see cref="BelraRo" /> device types.
/// </summary>
public class BelraRoDeviceTypes : EnumerationWithDescription
{
    /// <summary>
    ///     Generic BelraRo device
    /// </summary>
    public static readonly BelraRoDeviceTypes UNKNOWN = new BelraRoDeviceTypes(0, "UNKNOWN", "unknow");

    /// <summary>
    ///     Driveline device
    /// </summary>
    public static readonly BelraRoDeviceTypes DIP = new BelraRoDeviceTypes(1, "DIP", "dip");

    /// <summary>
    /// The private constructor makes these static fields the only device types; no other value can
    /// be created.
    /// </summary>
    private BelraRoDeviceTypes(int value, string name, string description) : base(value, name, description)
    {
    }
}
