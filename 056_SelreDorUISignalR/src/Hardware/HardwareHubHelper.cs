/*
 * Pushes hardware details or hardware errors to every client connected to HardwareHub through the
 * injected hub context. Before each send it writes a log line with a count taken from the shared
 * ConnectedClients collection, not from the context.
 */
using Microsoft.AspNetCore.SignalR;
using Serilog;
using static SelreDor.UI.SignalR.Hardware.HardwareHub;

namespace SelreDor.UI.SignalR.Hardware;

public class HardwareHubHelper
{
    private readonly IHubContext<HardwareHub> _hubContext;

    public HardwareHubHelper(IHubContext<HardwareHub> hubContext)
    {
        _hubContext = hubContext;
    }

    public virtual async Task HardwareDetailsReceivedAsync<T>(T details)
    {
        LogInformation(nameof(HardwareDetailsReceivedAsync));

        await _hubContext.Clients.All.SendAsync(
            OnHardwareDetailsReceived,
            details);
    }

    public virtual async Task HardwareDetailsErrorReceivedAsync<T>(T error)
    {
        LogInformation(nameof(HardwareDetailsErrorReceivedAsync));

        await _hubContext.Clients.All.SendAsync(
            OnHardwareDetailsErrorReceived,
            error);
    }

    /// <summary>
    /// The count is read when the log line is written, so it can differ from the number of clients
    /// the following send actually reaches.
    /// </summary>
    private void LogInformation(string method)
    {
        Log.Information(
            $"SignalR is going to send {method} to {ConnectedClients.HardwareHub_ConnectedIds.Count} clients.");
    }
}
