/*
 * Provides the same network drive operations as the process-based service, but calls the Windows
 * networking functions in mpr.dll directly through P/Invoke. Each public method wraps one blocking
 * native call in Task.Run and checks the token just before making it. WaitAsync lets the caller
 * stop waiting, but it does not interrupt a call already in progress. Status combines the
 * WNetGetConnection result with a check that the drive is listed and its root directory exists.
 * Connect methods return the native result code as the error code, while removals only log it.
 */
using Microsoft.Extensions.Logging;
using SelreDor.UI.NetworkFolders.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;
using System.Runtime.InteropServices;
using System.Text;

namespace SelreDor.UI.NetworkFolders.Infrastructure;
internal sealed class WNetDriveMappingService : INetworkDriveService
{
    private readonly ILogger<NetUseProcessService> _logger;

    /// <summary>
    /// A WNetGetConnection result equal to this value is read as "the letter has no network
    /// connection".
    /// </summary>
    private const int NOT_MAPPED_ERROR_CODE = 2250;

    /// <summary>
    /// Sequential layout keeps the fields in the native structure's order, so fields must not be
    /// reordered. CharSet.Auto marshals the strings as Unicode on Windows, matching the Unicode
    /// imports below.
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

    /// <summary>
    /// CharSet.Unicode binds these imports to the wide-character entry points of mpr.dll.
    /// </summary>
    [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
    private static extern int WNetAddConnection2(ref NETRESOURCE lpNetResource, string lpPassword, string lpUserName, int dwFlags);

    [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
    private static extern int WNetCancelConnection2(string lpName, int dwFlags, bool bForce);

    [DllImport("mpr.dll", EntryPoint = "WNetGetConnection", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int WNetGetConnection(
        [MarshalAs(UnmanagedType.LPWStr)] string localName,
        [MarshalAs(UnmanagedType.LPWStr)] StringBuilder remoteName,
        ref int length);

    public WNetDriveMappingService(ILogger<NetUseProcessService> logger)
    {
        _logger = logger;
    }

    public async Task<NetworkFolderStatus> GetStatusAsync(DriveLetter driveLetter, CancellationToken cancellationToken)
    {
        // The lambda returns a Task, so Task.Run's Task-returning overload unwraps it into the
        // status itself.
        return await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The API updates the length passed in and writes the remote name into this
            // 512-character buffer. Only the result code is used afterwards.
            var remoteName = new StringBuilder(512);
            int remoteNameLength = remoteName.Capacity;
            // The local name is the letter followed by a colon, for example "Z:".
            var exitCode = WNetGetConnection($"{driveLetter.Value}:", remoteName, ref remoteNameLength);
            if (NOT_MAPPED_ERROR_CODE.Equals(exitCode))
            {
                return Task.FromResult(NetworkFolderStatus.NOT_MAPPED);
            }
            else if (0.Equals(exitCode))
            {
                // A mapped letter that DriveInfo does not list is treated as DOWN.
                var drive = DriveInfo.GetDrives().SingleOrDefault(x => x.Name.StartsWith(driveLetter.Value));

                if (drive is null)
                {
                    return Task.FromResult(NetworkFolderStatus.DOWN);
                }

                try
                {
                    // Directory.Exists on the root, such as "Z:\", checks that the share behind
                    // the mapping is reachable right now.
                    return Directory.Exists(drive.Name)
                                         ? Task.FromResult(NetworkFolderStatus.OK)
                                         : Task.FromResult(NetworkFolderStatus.DOWN);
                }
                catch
                {
                    Task.FromResult(NetworkFolderStatus.DOWN);
                }
            }

            // Any result code other than zero or NOT_MAPPED_ERROR_CODE gives UNKNOWN.
            return Task.FromResult(NetworkFolderStatus.UNKNOWN);
        })
        .WaitAsync(cancellationToken);
    }

    public async Task RemoveAsync(DriveLetter driveLetter, CancellationToken cancellationToken)
    {
        await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            // With bForce set to true, the connection is cancelled even if files on it are open.
            // The exit code is only logged, never returned.
            var exitCode = WNetCancelConnection2($"{driveLetter.Value}:", 1, true);

            _logger.LogInformation("Removing mapped network {letter} - exit code: {exitCode}", driveLetter.Value, exitCode);

            return;
        }, cancellationToken).WaitAsync(cancellationToken);
    }

    public async Task RemoveAsync(NetworkPath networkPath, CancellationToken cancellationToken)
    {
        await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            // This removes a connection made by path alone, such as the one the credential check
            // in TryConnectAsync(NetworkPath, ...) creates.
            var exitCode = WNetCancelConnection2(networkPath.Value, 1, true);

            _logger.LogInformation("Removing temporary network {path} - exit code: {exitCode}", networkPath.Value, exitCode);

            return;
        }, cancellationToken).WaitAsync(cancellationToken);
    }

    public async Task<(bool success, int? errorCode)> TryConnectAsync(NetworkPath path,
                                                                      NetworkCredentials credentials,
                                                                      CancellationToken cancellationToken)
    {
        return await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            var dwFlags = 0; // CONNECT_NONE
            // With lpLocalName null, the share is connected without assigning a drive letter,
            // which tests the credentials against the path.
            var netResource = new NETRESOURCE()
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

            // The native signature takes the password before the user name.
            var exitCode = WNetAddConnection2(ref netResource, credentials.Password, credentials.Username, dwFlags);
            _logger.LogInformation("Validating credentials for {path} - exit code: {exitCode}", path.Value, exitCode);

            var result = exitCode == 0;
            // A result code of 0 gives (true, null). Any other code, for example 86, gives (false,
            // 86).
            return Task.FromResult((result, (exitCode != 0) ? exitCode : default(int?)));
        })
        .WaitAsync(cancellationToken);
    }

    public async Task<(bool success, int? errorCode)> TryConnectAsync(DriveLetter driveLetter,
                                                                      NetworkPath path,
                                                                      NetworkCredentials credentials,
                                                                      CancellationToken cancellationToken)
    {
        return await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            var dwFlags = 0; // CONNECT_NONE
            var netResource = new NETRESOURCE()
            {
                dwScope = 0,
                dwType = 1,
                dwDisplayType = 3,
                dwUsage = 1,
                lpLocalName = $"{driveLetter.Value}:",
                lpRemoteName = path.Value,
                lpComment = null,
                lpProvider = null
            };

            var exitCode = WNetAddConnection2(ref netResource, credentials.Password, credentials.Username, dwFlags);
            _logger.LogInformation("Assigning {driveLetter} to {networkPath} - exit code: {exitCode}",
                                                        driveLetter.Value,
                                                        path.Value,
                                                        exitCode);

            var result = exitCode == 0;
            // As in the path-only overload, a nonzero native code is passed back unchanged as the
            // error code.
            return Task.FromResult((result, (exitCode != 0) ? exitCode : default(int?)));
        })
        .WaitAsync(cancellationToken);
    }
}
