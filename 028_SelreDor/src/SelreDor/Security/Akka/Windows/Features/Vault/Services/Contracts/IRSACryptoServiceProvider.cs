/*
 * Contract for a vault that creates, deletes and uses RSA keys named by a string array. Each
 * operation reports its outcome as a Success flag plus an Exception. WindowsStorageActor rethrows
 * that Exception when Success is false.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography;

namespace SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;

public interface IRSACryptoServiceProvider
{
    PersistResult Persist(params string[] keys);
    DeleteResult Delete(params string[] keys);
    EncryptResult Encrypt(string secret, params string[] keys);
    DecryptResult Decrypt(byte[] cipherBytes, params string[] keys);

    /// <summary>
    /// The implicit conversions let an implementation return a tuple such as (true, null), and let
    /// callers treat the result as a tuple.
    /// </summary>
    public record struct PersistResult(bool Success, Exception Exception)
    {
        public static implicit operator (bool, Exception)(PersistResult value) => (value.Success, value.Exception);
        public static implicit operator PersistResult((bool, Exception) value) => new(value.Item1, value.Item2);
    }

    public record struct DeleteResult(bool Success, Exception Exception)
    {
        public static implicit operator (bool, Exception)(DeleteResult value) => (value.Success, value.Exception);
        public static implicit operator DeleteResult((bool, Exception) value) => new(value.Item1, value.Item2);
    }

    /// <summary>
    /// WindowsStorageActor stores Item1 as the cipher bytes in the credential and does not read
    /// Item2.
    /// </summary>
    public record struct EncryptResult(byte[] Item1, string Item2, bool Success, Exception Exception)
    {
        public static implicit operator (byte[], string, bool, Exception)(EncryptResult value) => (value.Item1, value.Item2, value.Success, value.Exception);
        public static implicit operator EncryptResult((byte[], string, bool, Exception) value) => new(value.Item1, value.Item2, value.Item3, value.Item4);
    }

    /// <summary>
    /// Item1 is the decrypted secret, which the retrieve handler returns as-is.
    /// </summary>
    public record struct DecryptResult(string Item1, bool Success, Exception Exception)
    {
        public static implicit operator (string, bool, Exception)(DecryptResult value) => (value.Item1, value.Success, value.Exception);
        public static implicit operator DecryptResult((string, bool, Exception) value) => new(value.Item1, value.Item2, value.Item3);
    }
}
