/*
 * Two-member enumeration of device types, UNKNOWN (0) and DIP (1); the private constructor keeps
 * the set fixed.
 */
using Ixdalin.Foundation;
using JetBrains.Annotations;

namespace Ixdalin.BelraRo.Akka.Features.Software;

[PublicAPI]
public class DeviceType : EnumerationWithDescription
{
    private DeviceType(int value, string name, string description) : base(value, name, description)
    {
    }
    
    public static readonly DeviceType UNKNOWN = new DeviceType(0, nameof(UNKNOWN), "unknow");

    public static readonly DeviceType DIP = new DeviceType(1, nameof(DIP), "dip");
}
