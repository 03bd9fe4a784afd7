// Stand-in for Microsoft.Win32.RegistryKey (the Windows registry), with the members the product calls. Each key is a
// folder under $WINDOWS_HOST/registry/<HIVE> (default ~/.windows-host); each value is a file in it named "=" + its
// name, holding its kind and data, so string, expand-string, DWORD, QWORD, binary and multi-string values keep their
// type. Names match case-insensitively and keep the case they were created with, as in the registry.
using System.Globalization;
using System.Security.AccessControl;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Microsoft.Win32;

public sealed class RegistryKey : IDisposable
{
    private const string VALUE_PREFIX = "=";
    private const string SECURITY_FILE = ".security.json";

    private readonly string? _openedFolder;
    private readonly bool _writable;
    private readonly bool _isBaseKey;
    private bool _closed;

    private RegistryKey(string? folder, string name, bool writable, bool isBaseKey)
    {
        _openedFolder = folder;
        Name = name;
        _writable = writable;
        _isBaseKey = isBaseKey;
    }

    public string Name { get; }

    /// <summary>
    /// A base key finds its folder under the store root at each use; a subkey keeps the folder it was opened on.
    /// </summary>
    private string _folder => _openedFolder ?? Path.Combine(StoreRoot, Name);

    /// <summary>
    /// The root folder of the store: $WINDOWS_HOST/registry, with ~/.windows-host when the variable is not set.
    /// </summary>
    public static string StoreRoot
    {
        get
        {
            var host = Environment.GetEnvironmentVariable("WINDOWS_HOST");
            if (string.IsNullOrEmpty(host))
                host = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".windows-host");
            return Path.Combine(host, "registry");
        }
    }

    /// <summary>
    /// The view is not kept apart: both views read the one store.
    /// </summary>
    public static RegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view)
    {
        var name = hKey switch
        {
            RegistryHive.ClassesRoot => "HKEY_CLASSES_ROOT",
            RegistryHive.CurrentUser => "HKEY_CURRENT_USER",
            RegistryHive.LocalMachine => "HKEY_LOCAL_MACHINE",
            RegistryHive.Users => "HKEY_USERS",
            RegistryHive.CurrentConfig => "HKEY_CURRENT_CONFIG",
            _ => throw new ArgumentException("Registry HKEY was out of the legal range.", nameof(hKey)),
        };
        return new RegistryKey(null, name, true, true);
    }

    public RegistryKey? OpenSubKey(string name) => OpenSubKey(name, false);

    public RegistryKey? OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck) =>
        OpenSubKey(name, permissionCheck == RegistryKeyPermissionCheck.ReadWriteSubTree);

    public RegistryKey? OpenSubKey(string name, bool writable)
    {
        EnsureNotClosed();
        var folder = _folder;
        foreach (var part in Parts(name))
        {
            folder = FindSubKeyFolder(folder, part);
            if (folder == null)
                return null;
        }
        return new RegistryKey(folder, ChildName(name), writable, false);
    }

    public RegistryKey CreateSubKey(string subkey) => CreateSubKey(subkey, true);

    /// <summary>
    /// The permissionCheck argument is ignored and the key always comes back writable; in .NET,
    /// ReadSubTree gives a read-only key.
    /// </summary>
    public RegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck) => CreateSubKey(subkey, true);

    /// <summary>
    /// Key names are not length-checked here; .NET throws ArgumentException for a key name over 255
    /// characters.
    /// </summary>
    public RegistryKey CreateSubKey(string subkey, bool writable)
    {
        EnsureWritable();
        var folder = _folder;
        foreach (var part in Parts(subkey))
        {
            folder = FindSubKeyFolder(folder, part) ?? Directory.CreateDirectory(Path.Combine(folder, Escape(part))).FullName;
        }
        Directory.CreateDirectory(folder);
        return new RegistryKey(folder, ChildName(subkey), writable, false);
    }

    public void DeleteSubKey(string subkey) => DeleteSubKey(subkey, true);

    public void DeleteSubKey(string subkey, bool throwOnMissingSubKey)
    {
        EnsureWritable();
        var folder = FindFolder(subkey);
        if (folder == null)
        {
            if (throwOnMissingSubKey)
                throw new ArgumentException("Cannot delete a subkey tree because the subkey does not exist.", nameof(subkey));
            return;
        }
        if (Directory.EnumerateDirectories(folder).Any())
            throw new InvalidOperationException("Registry key has subkeys and recursive removes are not supported by this method.");
        Directory.Delete(folder, true);
    }

    public void DeleteSubKeyTree(string subkey) => DeleteSubKeyTree(subkey, true);

    public void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey)
    {
        EnsureWritable();
        var folder = FindFolder(subkey);
        if (folder == null)
        {
            if (throwOnMissingSubKey)
                throw new ArgumentException("Cannot delete a subkey tree because the subkey does not exist.", nameof(subkey));
            return;
        }
        Directory.Delete(folder, true);
    }

    public string[] GetSubKeyNames()
    {
        EnsureNotClosed();
        if (!Directory.Exists(_folder))
            return [];
        return Directory.EnumerateDirectories(_folder).Select(x => Unescape(Path.GetFileName(x))).ToArray();
    }

    public object? GetValue(string? name) => GetValue(name, null);

    /// <summary>
    /// An expand-string comes back with its %VARIABLES% expanded, as the registry API does by default.
    /// </summary>
    public object? GetValue(string? name, object? defaultValue)
    {
        EnsureNotClosed();
        var file = FindValueFile(name ?? string.Empty);
        if (file == null)
            return defaultValue;

        var stored = JsonNode.Parse(File.ReadAllText(file))!;
        var kind = Enum.Parse<RegistryValueKind>(stored["kind"]!.GetValue<string>());
        var data = stored["data"]!;
        return kind switch
        {
            RegistryValueKind.String => data.GetValue<string>(),
            RegistryValueKind.ExpandString => Environment.ExpandEnvironmentVariables(data.GetValue<string>()),
            RegistryValueKind.DWord => data.GetValue<int>(),
            RegistryValueKind.QWord => data.GetValue<long>(),
            RegistryValueKind.MultiString => data.AsArray().Select(x => x!.GetValue<string>()).ToArray(),
            _ => Convert.FromBase64String(data.GetValue<string>()),
        };
    }

    public void SetValue(string? name, object value) => SetValue(name, value, RegistryValueKind.Unknown);

    /// <summary>
    /// Value names are not length-checked here; .NET rejects a value name over 16,383 characters
    /// with ArgumentException.
    /// </summary>
    public void SetValue(string? name, object value, RegistryValueKind valueKind)
    {
        ArgumentNullException.ThrowIfNull(value);
        EnsureWritable();
        if (!Directory.Exists(_folder))
            throw new IOException("Illegal operation attempted on a registry key that has been marked for deletion.");

        if (valueKind == RegistryValueKind.Unknown)
        {
            valueKind = value switch
            {
                int => RegistryValueKind.DWord,
                byte[] => RegistryValueKind.Binary,
                string[] => RegistryValueKind.MultiString,
                Array => throw new ArgumentException($"RegistryKey.SetValue does not support arrays of type '{value.GetType().Name}'. Only Byte[] and String[] are supported.", nameof(value)),
                _ => RegistryValueKind.String,
            };
        }

        JsonNode data;
        try
        {
            data = valueKind switch
            {
                RegistryValueKind.String or RegistryValueKind.ExpandString => JsonValue.Create(value.ToString())!,
                RegistryValueKind.DWord => JsonValue.Create(ToInt32(value)),
                RegistryValueKind.QWord => JsonValue.Create(ToInt64(value)),
                RegistryValueKind.MultiString => new JsonArray(((string[])value).Select(x => (JsonNode)JsonValue.Create(x ?? throw new ArgumentException("RegistryKey.SetValue does not allow a String[] that contains a null String reference.")) !).ToArray()),
                _ => JsonValue.Create(Convert.ToBase64String((byte[])value))!,
            };
        }
        catch (Exception e) when (e is InvalidCastException or FormatException or OverflowException)
        {
            throw new ArgumentException("The type of the value object did not match the specified RegistryValueKind or the object could not be properly converted.", e);
        }

        var stored = new JsonObject { ["kind"] = valueKind.ToString(), ["data"] = data };
        var file = FindValueFile(name ?? string.Empty) ?? Path.Combine(_folder, VALUE_PREFIX + Escape(name ?? string.Empty));
        WriteAtomically(file, stored.ToJsonString());
    }

    public void DeleteValue(string name) => DeleteValue(name, true);

    public void DeleteValue(string name, bool throwOnMissingValue)
    {
        EnsureWritable();
        var file = FindValueFile(name ?? string.Empty);
        if (file == null)
        {
            if (throwOnMissingValue)
                throw new ArgumentException("No value exists with that name.", nameof(name));
            return;
        }
        File.Delete(file);
    }

    /// <summary>
    /// The rules are kept beside the key's values (.security.json); the stand-in does not enforce them.
    /// </summary>
    public void SetAccessControl(RegistrySecurity registrySecurity)
    {
        ArgumentNullException.ThrowIfNull(registrySecurity);
        EnsureNotClosed();
        var rules = new JsonArray(registrySecurity.Rules.Select(x => (JsonNode)new JsonObject
        {
            ["identity"] = x.Identity,
            ["rights"] = x.RegistryRights.ToString(),
            ["inheritance"] = x.InheritanceFlags.ToString(),
            ["propagation"] = x.PropagationFlags.ToString(),
            ["type"] = x.AccessControlType.ToString(),
        }).ToArray());
        WriteAtomically(Path.Combine(_folder, SECURITY_FILE), rules.ToJsonString());
    }

    public void Close() => Dispose();

    /// <summary>
    /// The base keys stay open, as the registry's predefined keys do.
    /// </summary>
    public void Dispose()
    {
        if (!_isBaseKey)
            _closed = true;
    }

    public override string ToString() => Name;

    private string ChildName(string name) => Name + "\\" + string.Join('\\', Parts(name));

    private static IEnumerable<string> Parts(string name)
    {
        ArgumentNullException.ThrowIfNull(name);
        return name.Split('\\', StringSplitOptions.RemoveEmptyEntries);
    }

    private string? FindFolder(string name)
    {
        var folder = _folder;
        foreach (var part in Parts(name))
        {
            folder = FindSubKeyFolder(folder, part);
            if (folder == null)
                return null;
        }
        return folder == _folder ? null : folder;
    }

    private static string? FindSubKeyFolder(string folder, string name)
    {
        if (!Directory.Exists(folder))
            return null;
        return Directory.EnumerateDirectories(folder)
            .FirstOrDefault(x => string.Equals(Unescape(Path.GetFileName(x)), name, StringComparison.OrdinalIgnoreCase));
    }

    private string? FindValueFile(string name)
    {
        if (!Directory.Exists(_folder))
            return null;
        return Directory.EnumerateFiles(_folder, VALUE_PREFIX + "*")
            .FirstOrDefault(x => string.Equals(Unescape(Path.GetFileName(x)[VALUE_PREFIX.Length..]), name, StringComparison.OrdinalIgnoreCase));
    }

    private static void WriteAtomically(string file, string content)
    {
        var temp = Path.Combine(Path.GetDirectoryName(file)!, ".tmp-" + Guid.NewGuid().ToString("N"));
        File.WriteAllText(temp, content);
        File.Move(temp, file, true);
    }

    /// <summary>
    /// Keeps a name one file name: '%', '/' and '=' are written as %XX, and so is a leading '.', which marks the
    /// store's own files.
    /// </summary>
    private static string Escape(string name)
    {
        var builder = new StringBuilder();
        for (var i = 0; i < name.Length; i++)
        {
            var c = name[i];
            if (c is '%' or '/' or '=' || (c == '.' && i == 0))
                builder.Append('%').Append(((int)c).ToString("X2", CultureInfo.InvariantCulture));
            else
                builder.Append(c);
        }
        return builder.ToString();
    }

    private static string Unescape(string name) => Uri.UnescapeDataString(name);

    private static int ToInt32(object value)
    {
        try
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
        catch (OverflowException)
        {
            return unchecked((int)Convert.ToUInt32(value, CultureInfo.InvariantCulture));
        }
    }

    private static long ToInt64(object value)
    {
        try
        {
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }
        catch (OverflowException)
        {
            return unchecked((long)Convert.ToUInt64(value, CultureInfo.InvariantCulture));
        }
    }

    private void EnsureNotClosed()
    {
        if (_closed)
            throw new ObjectDisposedException(Name, "Cannot access a closed registry key.");
    }

    private void EnsureWritable()
    {
        EnsureNotClosed();
        if (!_writable)
            throw new UnauthorizedAccessException("Cannot write to the registry key.");
    }
}
