/*
 * Pairs a device type with an operation type, rendered by Formatted as
 * "Description:OperationType".
 */
namespace Ixdalin.BelraRo.Akka.DTO;

public record DeviceType(BelraRoDeviceTypes Type, string OperationType)
{
    /// <summary>
    /// <see cref="Type.Description"/>:<see cref="OperationType"/>
    /// </summary>
    public string Formatted => Type.Description + ":" + OperationType;
}
