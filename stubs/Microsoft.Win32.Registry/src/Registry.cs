// Stand-in for Microsoft.Win32.Registry (the Windows registry): the hive roots and the static GetValue/SetValue,
// over the on-disk store of RegistryKey. The store's folder is $WINDOWS_HOST/registry (default ~/.windows-host).
namespace Microsoft.Win32;

public static class Registry
{
    public static readonly RegistryKey ClassesRoot = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Default);
    public static readonly RegistryKey CurrentUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
    public static readonly RegistryKey LocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
    public static readonly RegistryKey Users = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Default);
    public static readonly RegistryKey CurrentConfig = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, RegistryView.Default);

    /// <summary>
    /// Null when the key does not exist, defaultValue when the value does not.
    /// </summary>
    public static object? GetValue(string keyName, string? valueName, object? defaultValue)
    {
        var (root, subKeyName) = Split(keyName);
        using var key = subKeyName.Length == 0 ? root : root.OpenSubKey(subKeyName);
        return key?.GetValue(valueName, defaultValue);
    }

    public static void SetValue(string keyName, string? valueName, object value) =>
        SetValue(keyName, valueName, value, RegistryValueKind.Unknown);

    /// <summary>
    /// Creates the key when it is missing.
    /// </summary>
    public static void SetValue(string keyName, string? valueName, object value, RegistryValueKind valueKind)
    {
        var (root, subKeyName) = Split(keyName);
        using var key = root.CreateSubKey(subKeyName);
        key.SetValue(valueName, value, valueKind);
    }

    /// <summary>
    /// The root name ends at the first separator; a '/' (as Path.Join gives here) counts as one too.
    /// </summary>
    private static (RegistryKey Root, string SubKeyName) Split(string keyName)
    {
        ArgumentNullException.ThrowIfNull(keyName);
        var end = keyName.IndexOfAny(['\\', '/']);
        var rootName = end < 0 ? keyName : keyName[..end];
        var root = rootName.ToUpperInvariant() switch
        {
            "HKEY_CLASSES_ROOT" => ClassesRoot,
            "HKEY_CURRENT_USER" => CurrentUser,
            "HKEY_LOCAL_MACHINE" => LocalMachine,
            "HKEY_USERS" => Users,
            "HKEY_CURRENT_CONFIG" => CurrentConfig,
            _ => throw new ArgumentException($"Registry key name must start with a valid base key name.", nameof(keyName)),
        };
        return (root, end < 0 ? string.Empty : keyName[(end + 1)..]);
    }
}
