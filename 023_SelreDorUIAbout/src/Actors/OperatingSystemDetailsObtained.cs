/*
 * Wraps operating-system details as a UI message record. An explicit cast builds it from a
 * DeviceOperatingSystemMapped event by copying the five fields of Outcome.Ok.
 */
using Ixdalin.SelreDor.SDK.Features.OperatingSystem;
using Ixdalin.SelreDor.SDK.Messages.Events.Contract;
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.About.Actors;

internal sealed record OperatingSystemDetailsObtained(
    string Name, string Version, string BuildNumber, string PatchLevel, DateTime InstallDate)
    : IMessage
{
    #region Operators
    /// <summary>
    /// Because the cast is explicit, it shows at the call site, as in
    /// (OperatingSystemDetailsObtained)mapped.
    /// </summary>
    public static explicit operator OperatingSystemDetailsObtained(DeviceOperatingSystemMapped mapped)
    {
        return new OperatingSystemDetailsObtained(
            mapped.Outcome.Ok.Name,
            mapped.Outcome.Ok.Version,
            mapped.Outcome.Ok.BuildNumber,
            mapped.Outcome.Ok.PatchLevel,
            mapped.Outcome.Ok.InstallDate);
    }
    #endregion
}
