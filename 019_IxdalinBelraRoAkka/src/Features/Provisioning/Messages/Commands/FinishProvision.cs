/*
 * Command that finishes provisioning for one device and tenant, with a random-looking startup
 * delay window given in seconds; the constructor validates everything before any property is set,
 * so a built instance never holds a null device or tenant id.
 */
using System;
using Ixdalin.BelraRo.Akka.Messages.Contract;


namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;

public record FinishProvision : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = "FinishProvision";
    public FinishProvision(Guid correlationId, string deviceId, string tenantId, int startUpDelayMinimumInSeconds, int startUpDelayMaximumInSeconds) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(deviceId);
        ArgumentNullException.ThrowIfNull(tenantId);
        ArgumentNullException.ThrowIfNull(startUpDelayMinimumInSeconds);
        ArgumentNullException.ThrowIfNull(startUpDelayMaximumInSeconds);

        // A device id that is empty or whitespace, such as "  ", also throws, with no parameter
        // name; tenantId gets only the null check, so "" passes.
        if(string.IsNullOrWhiteSpace(deviceId))
        {
            throw new ArgumentNullException();
        }

        // The window must be strictly increasing: 5 and 30 pass, while 5 and 5 or 30 and 5 throw.
        if(startUpDelayMinimumInSeconds >= startUpDelayMaximumInSeconds)
        {
            throw new Exception("Minimum Delay cannot be higher or equal than Maximum Delay");
        }

        DeviceId = deviceId;
        TenantId = tenantId;
        StartUpDelayMinimumInSeconds = startUpDelayMinimumInSeconds;
        StartUpDelayMaximumInSeconds = startUpDelayMaximumInSeconds;
    }

    public string DeviceId { get; }
    public string TenantId { get; }
    public int StartUpDelayMinimumInSeconds { get; }
    public int StartUpDelayMaximumInSeconds { get; }
}
