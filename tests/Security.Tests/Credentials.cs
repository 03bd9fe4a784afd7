using System.Collections.Concurrent;
using SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;

namespace Security.Tests;

/// <summary>
/// Test double for 028's RegistryCredentialManager, which needs WindowsIdentity.GetCurrent() (Windows only) to lock
/// its registry stores: the credential's user name, secret and comment bytes kept in memory by application name.
/// </summary>
internal sealed class Credentials : ICredentialManager
{
    private readonly ConcurrentDictionary<string, (string UserName, byte[] Secret, byte[] Comment)> _credentials = new();

    public ICredentialManager.SaveCredentialResult SaveCredential(string applicationName, string userName, byte[] secretBytes, byte[] commentBytes)
    {
        _credentials.TryAdd(applicationName, (userName, secretBytes, commentBytes));
        return (true, null);
    }

    public ICredentialManager.ReadCredentialResult ReadCredential(string applicationName) =>
        _credentials.TryGetValue(applicationName, out var credential)
            ? (credential.UserName, credential.Secret, credential.Comment, true, null)
            : (string.Empty, Array.Empty<byte>(), Array.Empty<byte>(), false, new InvalidOperationException("Credential not found."));

    public ICredentialManager.DeleteCredentialResult DeleteCredential(string applicationName) =>
        _credentials.TryRemove(applicationName, out _)
            ? (true, null)
            : (false, new InvalidOperationException("Credential not found."));
}
