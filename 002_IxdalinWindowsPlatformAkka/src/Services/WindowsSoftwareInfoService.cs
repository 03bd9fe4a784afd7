using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Runtime.Versioning;

namespace Ixdalin.WindowsPlatform.Akka.Services;

/// <summary>
/// The installed programs as the registry lists them: each subkey of the Uninstall key (of the machine and of the
/// current user) and the InstallProperties of each per-machine installer product, keyed by display name. Entries
/// without a display name are not listed; a name listed twice keeps its first entry.
/// </summary>
public class WindowsSoftwareInfoService : ISoftwareService
{
    [SupportedOSPlatform("Windows")]
    public IDictionary<string, SoftwareDetails> GetSoftwaresInfo()
    {
        IDictionary<string, SoftwareDetails> softwares = new Dictionary<string, SoftwareDetails>();

        AddSubKeys(Registry.LocalMachine, Windows.Key.Registry.UninstallKey, null, softwares);
        AddSubKeys(Registry.CurrentUser, Windows.Key.Registry.UninstallKey, null, softwares);
        AddSubKeys(Registry.LocalMachine, Windows.Key.Registry.UserDataProductsKey, Windows.Key.Registry.Patches.InstallProperties, softwares);

        return softwares;
    }

    [SupportedOSPlatform("Windows")]
    private static void AddSubKeys(RegistryKey hive, string keyName, string propertiesKeyName, IDictionary<string, SoftwareDetails> softwares)
    {
        using var key = hive.OpenSubKey(keyName);
        if (key == null)
            return;

        foreach (var subKeyName in key.GetSubKeyNames())
        {
            using var software = key.OpenSubKey(propertiesKeyName == null ? subKeyName : $@"{subKeyName}\{propertiesKeyName}");
            var name = software?.GetValue(Windows.Key.Registry.Software.DisplayName)?.ToString();
            if (string.IsNullOrWhiteSpace(name))
                continue;

            softwares.TryAdd(name, new SoftwareDetails(name,
                software.GetValue(Windows.Key.Registry.Software.DisplayVersion)?.ToString(),
                software.GetValue(Windows.Key.Registry.Software.Publisher)?.ToString()));
        }
    }
}
