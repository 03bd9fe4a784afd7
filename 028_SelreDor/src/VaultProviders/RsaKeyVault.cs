/*
 * Keeps 4096-bit RSA key pairs in named Windows CSP key containers and uses them to encrypt and
 * decrypt short strings. Every method joins its keys into one container name, so callers must pass
 * the same keys in the same order to reach the same key pair. Persist creates or opens the
 * container with persistence on, Delete removes it, and Encrypt and Decrypt open the container's
 * key. Each method returns failures as a result carrying the exception rather than throwing.
 */
using SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;

using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;

namespace VaultProviders
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [SupportedOSPlatform("windows")]
    internal class RsaKeyVault : IRSACryptoServiceProvider
    {
        /// <summary>
        /// Key size in bits, giving a 512-byte modulus. With OAEP padding over SHA-1, this caps
        /// plaintext at 512 - 2*20 - 2 = 470 bytes.
        /// </summary>
        private const int BITS = 4096;

        public IRSACryptoServiceProvider.PersistResult Persist(
            params string[] keys) =>
            PersistResult(
                keys);

        public IRSACryptoServiceProvider.DeleteResult Delete(
            params string[] keys) =>
            DeleteResult(
                keys);

        public IRSACryptoServiceProvider.EncryptResult Encrypt(
            string secret,
            params string[] keys) =>
            EncryptResult(
                secret,
                keys);

        public IRSACryptoServiceProvider.DecryptResult Decrypt(
            byte[] cipherBytes,
            params string[] keys) =>
            DecryptResult(
                cipherBytes,
                keys);

        private static IRSACryptoServiceProvider.PersistResult PersistResult(
        string[] keys)
        {
            try
            {
                // NoPrompt forbids the provider from showing any user interface.
                CspParameters cspParameters =
                    new()
                    {
                        KeyContainerName =
                            key(keys),
                        Flags =
                            CspProviderFlags.NoPrompt
                    };

                // Constructing the provider with a container name loads the existing key pair
                // there, or generates one of BITS size if none exists. PersistKeyInCsp true keeps
                // the key after this object is gone.
                System.Security.Cryptography.RSACryptoServiceProvider cryptoProvider =
                    new(
                        dwKeySize: BITS,
                        parameters: cspParameters)
                    {
                        PersistKeyInCsp = true
                    };

                CspKeyContainerInfo info =
                    new(cspParameters);
            }
            catch (System.Exception ex)
            {
                return
                    (false,
                    ex);
            }

            return
                (true,
                default);
        }

        private static IRSACryptoServiceProvider.DeleteResult DeleteResult(
        string[] keys)
        {
            try
            {
                CspParameters cspParameters =
                    new()
                    {
                        KeyContainerName = key(keys)
                    };

                // Setting PersistKeyInCsp to false and then calling Clear removes the key
                // container from the CSP.
                System.Security.Cryptography.RSACryptoServiceProvider cryptoProvider =
                    new(BITS, cspParameters)
                    {
                        PersistKeyInCsp = false,
                    };

                cryptoProvider.Clear();
            }
            catch (System.Exception ex)
            {
                return
                    (false,
                    ex);
            }

            return
                (true,
                default);
        }

        private static IRSACryptoServiceProvider.EncryptResult EncryptResult(
        string secret,
        string[] keys)
        {
            byte[] cipherBytes;
            string cipher;

            try
            {
                CspParameters cspParameters =
                    new()
                    {
                        KeyContainerName = key(keys),
                    };

                System.Security.Cryptography.RSACryptoServiceProvider cryptoProvider =
                    new(
                        dwKeySize: BITS,
                        parameters: cspParameters);

                // The true argument selects OAEP padding. A secret whose UTF-8 form exceeds 470
                // bytes makes Encrypt throw, which returns the failure result; a 36-character GUID
                // string is 36 bytes and fits.
                cipherBytes = cryptoProvider.Encrypt(
                    Encoding.UTF8.GetBytes(secret),
                    true);

                // Both the raw cipher bytes and their Base64 text are returned; Decrypt takes the
                // raw bytes.
                cipher = System.Convert.ToBase64String(
                    cipherBytes);
            }
            catch (System.Exception ex)
            {
                return new IRSACryptoServiceProvider.EncryptResult(
                    System.Array.Empty<byte>(),
                    string.Empty,
                    false,
                    ex);
            }

            return
                new IRSACryptoServiceProvider.EncryptResult(
                    cipherBytes,
                    cipher,
                    true,
                    null);
        }

        private static IRSACryptoServiceProvider.DecryptResult DecryptResult(
        byte[] cipherBytes,
        string[] keys)
        {
            string secret;

            try
            {
                CspParameters cspParameters =
                    new()
                    {
                        KeyContainerName = key(keys),
                    };

                System.Security.Cryptography.RSACryptoServiceProvider cryptoProvider =
                    new(
                        dwKeySize: BITS,
                        parameters: cspParameters);

                // Decryption needs OAEP and the same key pair. A different container or key order
                // makes Decrypt throw, giving an empty secret with Success false.
                byte[] secretBytes =
                    cryptoProvider.Decrypt(
                        cipherBytes,
                        true);

                secret =
                    Encoding.UTF8.GetString(
                        secretBytes);
            }
            catch (System.Exception ex)
            {
                return
                    (string.Empty,
                    false,
                    ex);
            }

            return
                (secret,
                true,
                default);
        }

        /// <summary>
        /// Joins the keys with colons, so ["app", "user"] becomes "app:user". ["app:user"] alone
        /// names the same container.
        /// </summary>
        private static string key(params string[] keys) =>
            string.Join(":", keys);
    }
}
