/*
 * Manages the Windows clock: it reads and changes the NTP server and sync mode through W32Time
 * registry values, sets date, time and time zone by running PowerShell commands, and tracks the
 * last clock change from the System event log. The constructor loads the newest matching event
 * into LastSync, then starts a watcher that updates LastSync and raises LastSyncChanged for each
 * new one. Changing the server queries it directly over NTP while reconfiguring the service in
 * parallel, then compares the local clock with the server's answer. Disposing stops the watcher.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using SelreDor.UI.TimeSettings.Abstractions.Contracts;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Eventing.Reader;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Versioning;
using System.ServiceProcess;

namespace SelreDor.UI.Akka.WindowsPlatform.Services;

[SupportedOSPlatform("windows")]
[ExcludeFromCodeCoverage]
internal sealed class WindowsTimeSettingsService : ITimeSettingsService, IDisposable
{
    public DateTime? LastSync { get; private set; }

    public event EventHandler LastSyncChanged;

    private const string TIME_SERVER_PATH = @"SYSTEM\CurrentControlSet\Services\W32Time\Parameters";

    private const string TIME_SERVER_VALUE_NAME = "NtpServer";

    private const string AUTO_SETTINGS_VALUE_NAME = "Type";

    private const string EVENTS_LOG_NAME = "System";

    private const string EVENTS_QUERY_STRING = "*[System[Provider[@Name='Microsoft-Windows-Kernel-General'] and (EventID=1)]]";

    private EventLogWatcher _watcher;

    private readonly ILogger<WindowsTimeSettingsService> _logger;

    public WindowsTimeSettingsService(ILogger<WindowsTimeSettingsService> logger)
    {
        _logger = logger;

        // The newest event is read first, then new ones are watched. No handlers are attached yet,
        // so the event raised here reaches nobody. .NET serves the event log only on Windows: elsewhere
        // LastSync stays unknown.
        if (OperatingSystem.IsWindows())
        {
            GetLastSync();

            SetupSyncWatcher();
        }
    }

    private void GetLastSync()
    {
        // ReverseDirection makes the first event read the newest one; TolerateQueryErrors lets the
        // query run even if part of it fails.
        var query = new EventLogQuery(
            EVENTS_LOG_NAME,
            PathType.LogName,
            EVENTS_QUERY_STRING)
        {
            ReverseDirection = true,
            TolerateQueryErrors = true
        };

        var reader = new EventLogReader(query);

        var lastEvent = reader.ReadEvent();

        // With no matching event LastSync stays null and no event is raised.
        if (lastEvent == null)
        {
            return;
        }

        LastSync = lastEvent.TimeCreated;

        LastSyncChanged?.Invoke(this, EventArgs.Empty);
    }

    private void SetupSyncWatcher()
    {
        var query = new EventLogQuery(
            EVENTS_LOG_NAME,
            PathType.LogName,
            EVENTS_QUERY_STRING);

        _watcher = new EventLogWatcher(query);

        _watcher.EventRecordWritten += (sender, e) =>
        {
            // Null records are skipped, so LastSync keeps its previous value.
            if (e.EventRecord == null)
            {
                return;
            }

            LastSync = e.EventRecord.TimeCreated;

            LastSyncChanged?.Invoke(this, EventArgs.Empty);
        };

        // Records are delivered to the handler only once this is set.
        _watcher.Enabled = true;
    }

    public Task<bool> ChangeTimeServerAsync(string ntpServer)
    {
        // Empty names and text that is neither a valid host name nor an IP address are rejected
        // before any command runs, so this false means nothing was changed.
        if (string.IsNullOrWhiteSpace(ntpServer) || Uri.CheckHostName(ntpServer) == UriHostNameType.Unknown)
        {
            return Task.FromResult(false);
        }

        // The direct NTP query and the service reconfiguration run at the same time; a DNS failure
        // or the three-second receive timeout faults this task.
        var networkTimeTask = Task.Run(() => GetNetworkTime(ntpServer));

        var configTask = Task.Run(() =>
        {
            var serviceController = new ServiceController("w32time");

            // The service is re-registered and started when Get-Service exits with a nonzero code
            // or the service is not running; exit codes of the later commands are ignored.
            if (!0.Equals(ExecutePowerShellCommand("Get-Service w32time")) || !serviceController.Status.Equals(ServiceControllerStatus.Running))
            {
                ExecutePowerShellCommand("w32tm /unregister");

                ExecutePowerShellCommand("w32tm /register");

                ExecutePowerShellCommand("net start w32time");
            }

            ExecutePowerShellCommand("w32tm /config /syncfromflags:manual /manualpeerlist:" + ntpServer + " /update");

            ExecutePowerShellCommand("w32tm /resync /force");
        });

        var watch = new Stopwatch();

        watch.Start();

        // If either task faults or is cancelled, the whole result is false.
        return Task.WhenAll(networkTimeTask, configTask).ContinueWith(task =>
        {
            if (!task.IsCompletedSuccessfully)
            {
                return false;
            }

            var ntpResult = networkTimeTask.Result;

            // Duration makes the gap absolute, whichever clock is ahead.
            var elapsed = DateTime.UtcNow.Subtract(ntpResult).Duration();

            watch.Stop();

            // True only when the local UTC clock differs from the server's time by no more than
            // the time elapsed since the stopwatch started: with 4 s elapsed, server 12:00:00 and
            // local 12:00:02, the 2 s gap passes, while a 5 s gap would fail.
            return elapsed <= watch.Elapsed;
        });
    }

    public string GetTimeServer()
    {
        using var timeServerKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(TIME_SERVER_PATH);

        // Only the first entry of a comma-separated list is returned, so "host1,0x9" gives
        // "host1"; a missing key or value gives null.
        return timeServerKey?.GetValue(TIME_SERVER_VALUE_NAME)?.ToString()?.Split(',', StringSplitOptions.None)[0];
    }

    public void SetTimeZone(TimeZoneInfo timeZone)
    {
        // Single quotes in the id are doubled so the id stays inside PowerShell's single-quoted
        // string.
        ExecutePowerShellCommand($"tzutil /s '{timeZone.Id.Replace("'", "''")}'");
    }

    public void SetTimeZone(TimeZoneInfo timeZone, bool autoDaylightSaving)
    {
        var tzId = timeZone.Id;

        if (!autoDaylightSaving)
        {
            // With this suffix the zone is selected with daylight-saving adjustment turned off.
            tzId += "_dstoff";
        }

        ExecutePowerShellCommand($"tzutil /s '{tzId.Replace("'", "''")}'");
    }

    public void SetDateTime(DateTime dateTime)
    {
        // Automatic sync is switched off first, which stops the service so it cannot pull the
        // clock back from the network.
        SetDateTimeAutomatically(false);

        // The value is formatted and parsed with the same dd/MM/yyyy HH:mm:ss pattern, so day and
        // month are read in the order they were written.
        ExecutePowerShellCommand($"$date = [datetime]::ParseExact('{dateTime:dd/MM/yyyy HH:mm:ss}', " +
                                    $"'dd/MM/yyyy HH:mm:ss', $null); " +
                                    $"Set-Date $date");
    }

    public bool IsAutoDateTimeSettings()
    {
        using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(TIME_SERVER_PATH);

        // True when Type holds anything other than "NoSync"; a missing key or value compares null
        // with false and gives false.
        return key?.GetValue(AUTO_SETTINGS_VALUE_NAME)?.ToString()?.Equals("NoSync") == false;
    }

    public bool IsDaylightSavingEnabled()
    {
        using var subKey = Microsoft.Win32.Registry.LocalMachine
            .OpenSubKey(@"SYSTEM\CurrentControlSet\Control\TimeZoneInformation");

        if (subKey == null)
        {
            return false;
        }

        var value = subKey.GetValue("DynamicDaylightTimeDisabled");

        // Only a stored integer 0 means enabled; 1, another type or a missing value give false.
        return 0.Equals(value);
    }

    public void SetDateTimeAutomatically(bool automatically)
    {
        var value = automatically ? "NTP" : "NoSync";

        // Only disabling touches the service, stopping it before Type becomes NoSync; enabling
        // only writes NTP and does not start the service here.
        if (!automatically)
        {
            ExecutePowerShellCommand("net stop w32time");
        }

        // Path.Join builds the full key name starting with HKEY_LOCAL_MACHINE that
        // Registry.SetValue expects; the key is created if it does not exist.
        Registry.SetValue(System.IO.Path.Join("HKEY_LOCAL_MACHINE", TIME_SERVER_PATH),
            AUTO_SETTINGS_VALUE_NAME, value, RegistryValueKind.String);
    }

    private int ExecutePowerShellCommand(string command)
    {
        var startInfo = new ProcessStartInfo
        {
            FileName = "powershell.exe",
            Arguments = $"-Command \"{command}\"",
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };

        using var process = new Process { StartInfo = startInfo };

        process.Start();

        // Standard error is drained asynchronously while standard output is read to the end, so
        // neither pipe can fill up and stall the child process.
        var errorTask = process.StandardError.ReadToEndAsync();

        var output = process.StandardOutput.ReadToEnd();

        var error = errorTask.Result;

        process.WaitForExit();

        // Anything on standard error is logged, but callers judge success only by the returned
        // exit code.
        if (!string.IsNullOrWhiteSpace(error))
        {
            _logger.LogError("Error executing \"{command}\": {error}", command, error);
        }

        return process.ExitCode;
    }

    private static DateTime GetNetworkTime(string ntpServer)
    {
        // NTP message size - 16 bytes of the digest (RFC 2030)
        var ntpData = new byte[48];

        //Setting the Leap Indicator, Version Number and Mode values
        ntpData[0] = 0x1B;

        //The UDP port number assigned to NTP is 123
        var endPoint = new IPEndPoint(Dns.GetHostEntry(ntpServer).AddressList[0], 123);

        //NTP uses UDP
        using Socket socket = new Socket(endPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
        // The first address DNS returns is used; Connect on a UDP socket only fixes the peer for
        // the Send and Receive calls below.
        socket.Connect(endPoint);

        //Stops code hang if NTP is blocked
        socket.ReceiveTimeout = 3000;

        socket.Send(ntpData);
        
        // The reply overwrites the request buffer; if nothing arrives within the timeout a
        // SocketException is thrown.
        socket.Receive(ntpData);
        
        socket.Close();


        // Bytes 40 to 47 hold the transmit timestamp: big-endian whole seconds since 1900, then a
        // 32-bit fraction of a second.
        ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
        ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];

        // The fraction is scaled to milliseconds: 0x80000000 gives 500, so 1 whole second plus
        // that fraction makes 1500 ms.
        var milliseconds = intPart * 1000 + (fractPart * 1000) / 0x100000000L;

        //**UTC** time
        var networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);

        return networkDateTime;
    }

    public void Dispose()
    {
        // The watcher is null when the constructor skipped setup, so the null check is needed.
        _watcher?.Dispose();
    }
}
