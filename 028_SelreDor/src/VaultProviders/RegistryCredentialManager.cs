/*
 * Keeps secrets in the Windows Credential Manager by way of the registry. The credential holds
 * only GUID strings, and the secret and comment bytes sit as a "store" value under a per-GUID
 * subkey of the current user's hive. SaveCredential writes both subkeys and then the credential,
 * and ReadCredential follows the GUIDs back to the bytes. DeleteCredential removes the credential
 * before its subkeys. The public methods report failures through their result, but the subkey
 * deletions in DeleteCredential run outside any try.
 */
using SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;

using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;

namespace VaultProviders
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [SupportedOSPlatform("windows5.1.2600")]
    internal class RegistryCredentialManager : ICredentialManager
    {
        /// <summary>
        /// Root under HKEY_CURRENT_USER; the trailing backslash lets a GUID's text be appended
        /// directly to form a subkey path.
        /// </summary>
        private const string REGISTRY_PATH = @"Software\Ixdalin Sicherheitssysteme GmbH\System Management Service\AppData\";

        public ICredentialManager.SaveCredentialResult SaveCredential(
        string applicationName,
        string userName,
        byte[] secretBytes,
        byte[] commentBytes) =>
            SaveCredentialResult(
                applicationName,
                userName,
                secretBytes,
                commentBytes);

        public ICredentialManager.ReadCredentialResult ReadCredential(
            string applicationName) =>
            ReadCredentialResult(applicationName);

        public ICredentialManager.DeleteCredentialResult DeleteCredential(
            string applicationName) =>
            DeleteCredentialResult(
                applicationName);

        /// <summary>
        /// An existing, fully readable credential counts as success and is left as it is, so saving
        /// under a name already in use does not overwrite it. Any failed read, including a missing
        /// or mistyped store, leads to a fresh write.
        /// </summary>
        private static ICredentialManager.SaveCredentialResult SaveCredentialResult(
        string applicationName,
        string userName,
        byte[] secretBytes,
        byte[] commentBytes)
        {
            ICredentialManager.ReadCredentialResult readResult =
                ReadCredentialResult(applicationName);

            if (readResult.Success)
            {
                return (true, default);
            }

            try
            {
                // The password and comment fields receive the GUID strings naming the new subkeys,
                // not the data itself; the credential is generic with enterprise persistence.
                Meziantou.Framework.Win32.CredentialManager.WriteCredential(
                    applicationName,
                    userName,
                    RegistryStore<byte[]>(secretBytes),
                    RegistryStore<byte[]>(commentBytes),
                    Meziantou.Framework.Win32.CredentialPersistence.Enterprise,
                    Meziantou.Framework.Win32.CredentialType.Generic);
            }
            catch (System.Exception ex)
            {
                return (false, ex);
            }

            return (true, default);
        }

        /// <summary>
        /// Any failure becomes an empty result with Success false and the exception. This covers a
        /// missing credential, a password or comment that does not parse as a GUID, and a missing
        /// subkey.
        /// </summary>
        private static ICredentialManager.ReadCredentialResult ReadCredentialResult(
            string applicationName)
        {
            try
            {
                Meziantou.Framework.Win32.Credential credential =
                    Credential(applicationName);

                return
                    (credential.UserName,
                    GetValueFromRegistry<byte[]>(new System.Guid(credential.Password)),
                    GetValueFromRegistry<byte[]>(new System.Guid(credential.Comment)),
                    true,
                    default);
            }
            catch (System.Exception ex)
            {
                return
                    (string.Empty,
                    System.Array.Empty<byte>(),
                    System.Array.Empty<byte>(),
                    false,
                    ex);
            }
        }

        /// <summary>
        /// A missing credential, or one lacking a user name, password or comment, is treated as not
        /// found by throwing, which each caller turns into a failure result.
        /// </summary>
        private static Meziantou.Framework.Win32.Credential Credential(
            string applicationName)
        {
            Meziantou.Framework.Win32.Credential? credential =
            Meziantou.Framework.Win32.CredentialManager.ReadCredential(
                    applicationName);

            if (credential == null
                || credential.UserName == null
                || credential.Password == null
                || credential.Comment == null)
            {
                throw new System.InvalidOperationException("Credential not found.");
            }

            return credential;
        }

        private static ICredentialManager.DeleteCredentialResult DeleteCredentialResult(
            string applicationName)
        {
            Meziantou.Framework.Win32.Credential credential;

            try
            {
                // The credential is fetched first to keep its two GUIDs, which are still needed to
                // find the subkeys after the credential itself is deleted.
                credential = Credential(applicationName);
            }
            catch (System.Exception ex)
            {
                return
                    (false,
                    new System.InvalidOperationException(
                        "Credential not found.",
                        ex));
            }

            ReadCredentialResult(applicationName);

            try
            {
                Meziantou.Framework.Win32.CredentialManager.DeleteCredential(
                    applicationName);
            }
            catch (System.Exception ex)
            {
                return (false, ex);
            }

            // Subkeys are removed only after the credential deletion succeeds. The false argument
            // keeps DeleteSubKey from throwing when a subkey is already gone.
            DeleteRegistryStore(
                new System.Guid(credential.Password));

            DeleteRegistryStore(
                new System.Guid(credential.Comment));

            return (true, default);
        }

        /// <summary>
        /// Creates a subkey named by a new GUID and writes value, cast to T, as its "store" value.
        /// It then applies access rules for the current Windows user and returns the GUID text. The
        /// value is written before the rules are set, since the rules deny SetValue. The cast
        /// throws if value is not a T.
        /// </summary>
        private static string RegistryStore<T>(
            object value)
        {
            System.Guid key = System.Guid.NewGuid();

            Microsoft.Win32.RegistryKey registryKey =
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                    $"{REGISTRY_PATH}{key}",
                    Microsoft.Win32.RegistryKeyPermissionCheck.Default);

            registryKey.SetValue(
                "store",
                (T)value);

            string username =
                WindowsIdentity.GetCurrent().Name;

            RegistrySecurity security =
                new();

            // The allowed rights include Delete, which DeleteRegistryStore needs in order to
            // remove the subkey later.
            security.AddAccessRule(
                new RegistryAccessRule(
                    identity: username,
                    registryRights:
                        RegistryRights.QueryValues |
                        RegistryRights.EnumerateSubKeys |
                        RegistryRights.Notify |
                        RegistryRights.Delete |
                        RegistryRights.ReadPermissions,
                    inheritanceFlags: InheritanceFlags.None,
                    propagationFlags: PropagationFlags.None,
                    type: AccessControlType.Allow));

            security.AddAccessRule(
                new RegistryAccessRule(
                    identity: username,
                    registryRights:
                        RegistryRights.SetValue |
                        RegistryRights.CreateSubKey |
                        RegistryRights.ReadPermissions |
                        RegistryRights.ChangePermissions |
                        RegistryRights.TakeOwnership,
                    inheritanceFlags: InheritanceFlags.None,
                    propagationFlags: PropagationFlags.None,
                    type: AccessControlType.Deny));

            registryKey.SetAccessControl(
                security);

            registryKey.Close();

            return key.ToString();
        }

        /// <summary>
        /// Opens the subkey read-only. A missing subkey and a "store" value that is not already a T
        /// both throw the same "Store not found." error, which ReadCredentialResult catches.
        /// </summary>
        private static T GetValueFromRegistry<T>(
            System.Guid key)
        {
            Microsoft.Win32.RegistryKey? registryKey =
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    $"{REGISTRY_PATH}{key}",
                    Microsoft.Win32.RegistryKeyPermissionCheck.Default);

            if (registryKey == null)
            {
                throw new System.InvalidOperationException("Store not found.");
            }

            T? resultValue;
            object? value = registryKey.GetValue("store");

            if (value is T result)
            {
                resultValue = result;
            }
            else
            {
                throw new System.InvalidOperationException("Store not found.");
            }

            resultValue =
                (T)System.Convert.ChangeType(
                    resultValue,
                    typeof(T));

            return resultValue;
        }

        private static void DeleteRegistryStore(
            System.Guid key)
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(
                $"{REGISTRY_PATH}{key}",
                false);
        }
    }
}
