/*
 * Creates a protected byte blob and turns it back into the key strings passed to the RSA vault.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography;

namespace SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;

public interface IEntropy
{
    byte[] ProtectData();
    string[] UnprotectData(byte[] keysEncrypted);
}
