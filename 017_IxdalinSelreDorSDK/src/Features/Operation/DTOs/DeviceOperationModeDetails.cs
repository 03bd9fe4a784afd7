/*
 * Carries a device's operation mode as a single string value.
 */
namespace Ixdalin.SelreDor.SDK.Features.Operation.DTOs;

public record DeviceOperationModeDetails(string OperationMode);
