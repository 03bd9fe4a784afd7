/*
 * Produces a random key protected with Windows DPAPI for the current user and reads it back.
 * ProtectData encrypts the UTF-8 text of a fresh GUID, and UnprotectData reverses this. Both use
 * the running app domain's friendly name as extra entropy, so a blob unprotects only under the
 * same user and the same app domain name.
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
    internal class ProtectedDataEntropy : IEntropy
    {
        public byte[] ProtectData() =>
            NewProtectedKey();

        public string[] UnprotectData(
            byte[] keysEncrypted) =>
            UnprotectedKeys(
                keysEncrypted);

        private static byte[] NewProtectedKey() =>
            ProtectedData.Protect(
                Encoding.UTF8.GetBytes(
                    System.Guid.NewGuid().ToString()),
                Salt(),
                DataProtectionScope.CurrentUser);

        /// <summary>
        /// Returns a one-element array holding the text before the first colon; a GUID string has
        /// no colon, so the element is the whole GUID.
        /// </summary>
        private static string[] UnprotectedKeys(
            byte[] encrypted) =>
            Encoding.UTF8.GetString(
                ProtectedData.Unprotect(
                    encrypted,
                    Salt(),
                    DataProtectionScope.CurrentUser))
            .Split(":")[0..1];

        private static byte[] Salt() =>
            Encoding.UTF8.GetBytes(
                System.AppDomain.CurrentDomain.FriendlyName);
    }
}
