using JetBrains.Annotations;

namespace Ixdalin.BelraRo.Akka.Features.Software.ValueObject;

/// <summary>
/// Status of an operation on a device.
/// </summary>
/// <param name="Type">The device type.</param>
/// <param name="OperationType">The operation type.</param>
/// <param name="Model">The device model.</param>
[UsedImplicitly]
internal sealed record DeviceOperationStatus(DeviceType Type, string OperationType, string Model)
{
    public string Formatted
    {
        get
        {
            // UNKNOWN leaves the first segment empty but keeps the colon, so both forms have three
            // segments: ":install:m1" versus "dip:install:m1".
            var result = Type.Equals(DeviceType.UNKNOWN)
                ? $":{OperationType}:{Model}"
                : $"{Type.Description}:{OperationType}:{Model}";

            return result;
        }
    }
}
