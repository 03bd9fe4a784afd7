/*
 * Checks, adds and removes network drive connections through the Windows networking functions in
 * mpr.dll. Each public method runs its blocking native call in a thread-pool task and awaits it
 * with WaitAsync. Cancellation therefore ends the wait, but not a native call that has already
 * started. Connecting with only a network path tests credentials and leaves a connection that
 * RemoveAsync(NetworkPath) closes. Connecting with a drive letter maps that letter. Native return
 * codes are logged, or they are turned into NetworkDriveStatus values or (Result, ErrorCode)
 * tuples.
 */
using Microsoft.Extensions.Logging;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SelreDor.UI.Akka.WindowsPlatform.Services;

[ExcludeFromCodeCoverage(Justification = "Implementation detail of a platform service. It should be tested by Platform tests.")]
internal sealed class WNetDriveMappingService : INetworkDriveService
{
    private readonly ILogger<WNetDriveMappingService> _logger;
    /// <summary>
    /// The code WNetGetConnection returns when the local name has no remote connection.
    /// GetStatusAsync maps it to NOT_MAPPED.
    /// </summary>
    private const int NOT_MAPPED_ERROR_CODE = 2250;


    public WNetDriveMappingService(ILogger<WNetDriveMappingService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// NOT_MAPPED_ERROR_CODE gives NOT_MAPPED, and any other non-zero code gives UNKNOWN. OK
    /// needs both an existing mapping and a reachable root directory.
    /// </summary>
    public async Task<NetworkDriveStatus> GetStatusAsync(DriveLetter driveLetter, CancellationToken cancellationToken)
    {
        // The lambda returns a Task, and Task.Run unwraps it, so the caller awaits the status
        // itself.
        return await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The buffer holds 512 characters and length is passed in and out. A longer remote
            // name returns non-zero and ends as UNKNOWN.
            var remoteNameBuilder = new StringBuilder(512);
            var length = remoteNameBuilder.Capacity;

            // actual mapped path
            var retrieveResult = WNetGetConnection(driveLetter.Value + ":", remoteNameBuilder, ref length);

            if (NOT_MAPPED_ERROR_CODE.Equals(retrieveResult))
            {
                return Task.FromResult(NetworkDriveStatus.NOT_MAPPED);
            }

            // Only a zero return, meaning the mapping exists, goes on to the drive checks. Every
            // other non-zero code falls through to UNKNOWN.
            if (0.Equals(retrieveResult))
            {
                // Matches a drive root such as "Z:\" by its leading letter. A mapping not listed
                // among the drives counts as DOWN.
                var drive = DriveInfo.GetDrives().SingleOrDefault(x => x.Name.StartsWith(driveLetter.Value));
                if (drive is null)
                {
                    return Task.FromResult(NetworkDriveStatus.DOWN);
                }
                else
                {
                    try
                    {
                        // Directory.Exists reaches the share, so a stale mapping reports
                        // DOWN.
                        return Directory.Exists(drive.Name) ? Task.FromResult(NetworkDriveStatus.OK) : Task.FromResult(NetworkDriveStatus.DOWN);
                    }
                    catch
                    {
                        _ = Task.FromResult(NetworkDriveStatus.DOWN);
                    }
                }
            }

            return Task.FromResult(NetworkDriveStatus.UNKNOWN);
        }).WaitAsync(cancellationToken);
    }

    public async Task RemoveAsync(DriveLetter driveLetter, CancellationToken cancellationToken)
    {
        await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Flag 1 (CONNECT_UPDATE_PROFILE) also removes the mapping from the user profile.
            // bForce true disconnects even when files are open. The return code is only logged and
            // never reported to the caller.
            var disconnectCode = WNetCancelConnection2(driveLetter.Value + ":", 1, true);

            _logger.LogInformation("Removing mapped network {letter} - exit code: {exitCode}", driveLetter.Value, disconnectCode);
        }, cancellationToken).WaitAsync(cancellationToken);
    }

    public async Task RemoveAsync(NetworkPath networkPath, CancellationToken cancellationToken)
    {
        await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Cancels a connection named by its remote path rather than by a letter. This closes
            // the connection that TryConnectAsync(NetworkPath, ...) left open.
            var disconnectCode = WNetCancelConnection2(networkPath.Value, 1, true);

            _logger.LogInformation("Removing temporary network {path} - exit code: {exitCode}", networkPath.Value, disconnectCode);
        }, cancellationToken).WaitAsync(cancellationToken);
    }

    /// <summary>
    /// With no local name this only connects to the share to check credentials. The caller removes
    /// it with RemoveAsync(NetworkPath). ErrorCode is null on success.
    /// </summary>
    public async Task<(bool Result, int? ErrorCode)> TryConnectAsync(NetworkPath path, NetworkCredentials credentials, CancellationToken cancellationToken)
    {
        return await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Type 1 marks a disk resource. A null local name connects to the share without
            // assigning a drive letter.
            var netResource = new NETRESOURCE
            {
                dwScope = 0,
                dwType = 1,
                dwDisplayType = 3,
                dwUsage = 1,
                lpLocalName = null,
                lpRemoteName = path.Value,
                lpComment = null,
                lpProvider = null
            };

            // The native signature takes the password before the user name. Flags of 0 leave out
            // CONNECT_UPDATE_PROFILE, so the connection is not stored for later sessions.
            int result = WNetAddConnection2(ref netResource, credentials.Password, credentials.Username, 0);

            _logger.LogInformation("Validating credentials for {path} - exit code: {exitCode}", path.Value, result);

            // A zero return gives (true, null). A return of 5, for example, gives (false, 5).
            return Task.FromResult((0.Equals(result), 0.Equals(result) ? null : (int?)result));
        }).WaitAsync(cancellationToken);
    }

    public async Task<(bool Result, int? ErrorCode)> TryConnectAsync(DriveLetter driveLetter, NetworkPath path, NetworkCredentials credentials, CancellationToken cancellationToken)
    {
        return await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            var netResource = new NETRESOURCE
            {
                dwScope = 0,
                dwType = 1,
                dwDisplayType = 3,
                dwUsage = 1,
                lpLocalName = driveLetter.Value + ":",
                lpRemoteName = path.Value,
                lpComment = null,
                lpProvider = null
            };

            int result = WNetAddConnection2(ref netResource, credentials.Password, credentials.Username, 0);

            _logger.LogInformation("Assigning {driveLetter} to {networkPath} - exit code: {exitCode}", driveLetter.Value, path.Value, result);

            return Task.FromResult((0.Equals(result), 0.Equals(result) ? null : (int?)result));
        }).WaitAsync(cancellationToken);
    }

    /// <summary>
    /// These Unicode P/Invoke declarations for mpr.dll are used only by the methods above.
    /// </summary>
    [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
    private static extern int WNetAddConnection2(ref NETRESOURCE lpNetResource, string lpPassword, string lpUserName, int dwFlags);

    [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
    private static extern int WNetCancelConnection2(string lpName, int dwFlags, bool bForce);

    [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPWStr)] string localName, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder remoteName, ref int length);

    /// <summary>
    /// Sequential layout keeps the fields in the order the native NETRESOURCE structure expects.
    /// The four strings are marshalled as pointers to null-terminated strings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    private struct NETRESOURCE
    {
        public int dwScope;
        public int dwType;
        public int dwDisplayType;
        public int dwUsage;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpLocalName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpRemoteName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpComment;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpProvider;
    }
}
