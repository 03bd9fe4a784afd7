/*
 * SignalR hub for hardware-detail notifications; it declares the client method names its helper
 * sends to and hands its connected-id collection to BaseHub.
 */
using Microsoft.AspNetCore.SignalR;

namespace SelreDor.UI.SignalR.Hardware;

public class HardwareHub : BaseHub
{
    public const string OnHardwareDetailsReceived = "OnHardwareDetailsReceived";
    public const string OnHardwareDetailsErrorReceived = "OnHardwareDetailsErrorReceived";

    protected override string DisplayName { get; } = "Hardware HUB";

    public HardwareHub() : base(ConnectedClients.HardwareHub_ConnectedIds)
    {
    }
}
