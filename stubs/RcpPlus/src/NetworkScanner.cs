// Stand-in for the Vcs.RcpPlus camera-protocol SDK (not served here): the network scan that 054's VRMConfigurationMapper
// starts. It speaks to no device: a scan sends nothing and no device answers, so the callback is never called and the
// device list stays empty.
namespace Vcs.RcpPlus;

/// <summary>
/// Called for each answer to a scan, with the state handed to <see cref="NetworkScanner.triggerScan"/>.
/// </summary>
public delegate void RcpScanCallback(object? state, RcpHeader header, RcpInputStream stream);

#pragma warning disable IDE1006 // Naming Styles: the SDK's member names
public static class NetworkScanner
{
    public static void triggerScan(int deviceType, int mask, int options, RcpScanCallback callback, object? state)
    {
        ArgumentNullException.ThrowIfNull(callback);
    }

    public static string[] getDeviceList() => [];

    /// <summary>
    /// The details (XML) of the device at that index of the list.
    /// </summary>
    public static string getDeviceInfo(int index) => getDeviceList()[index];

    public static void releaseDetailBuffers()
    {
    }
}
#pragma warning restore IDE1006
