using System.Collections.Concurrent;
using System.Security.Cryptography;
using SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;

namespace Security.Tests;

/// <summary>
/// Test double for 028's RsaKeyVault, whose named CAPI key containers (CspParameters) exist only on Windows:
/// one RSA key per container name, kept in memory, used with OAEP as RsaKeyVault does.
/// </summary>
internal sealed class KeyContainers : IRSACryptoServiceProvider
{
    private readonly ConcurrentDictionary<string, RSA> _containers = new();

    public IRSACryptoServiceProvider.PersistResult Persist(params string[] keys)
    {
        _containers.GetOrAdd(string.Join(":", keys), _ => RSA.Create(2048));
        return (true, null!);
    }

    public IRSACryptoServiceProvider.DeleteResult Delete(params string[] keys)
    {
        _containers.TryRemove(string.Join(":", keys), out _);
        return (true, null!);
    }

    public IRSACryptoServiceProvider.EncryptResult Encrypt(string secret, params string[] keys)
    {
        var cipher = _containers.GetOrAdd(string.Join(":", keys), _ => RSA.Create(2048))
            .Encrypt(System.Text.Encoding.UTF8.GetBytes(secret), RSAEncryptionPadding.OaepSHA1);
        return (cipher, Convert.ToBase64String(cipher), true, null!);
    }

    public IRSACryptoServiceProvider.DecryptResult Decrypt(byte[] cipherBytes, params string[] keys)
    {
        try
        {
            var secret = _containers[string.Join(":", keys)].Decrypt(cipherBytes, RSAEncryptionPadding.OaepSHA1);
            return (System.Text.Encoding.UTF8.GetString(secret), true, null!);
        }
        catch (Exception ex)
        {
            return (string.Empty, false, ex);
        }
    }
}
