// Stand-in for Meziantou.Framework.Win32.CredentialManager (the Windows Credential Manager), with the members the
// product calls. Each credential is kept, by its target (application) name, in one JSON file readable by this user
// only: $WINDOWS_HOST/credentials.json (default ~/.windows-host), beside the registry stand-in's store. Target names
// match case-insensitively, as in the Credential Manager.
using System.Text.Json;

namespace Meziantou.Framework.Win32;

public enum CredentialPersistence
{
    Session = 1,
    LocalMachine = 2,
    Enterprise = 3,
}

public enum CredentialType
{
    Generic = 1,
    DomainPassword = 2,
}

public sealed class Credential
{
    public CredentialType CredentialType { get; init; }
    public string ApplicationName { get; init; } = string.Empty;
    public string? UserName { get; init; }
    public string? Password { get; init; }
    public string? Comment { get; init; }
}

public static class CredentialManager
{
    private static readonly object Gate = new();

    public static void WriteCredential(string applicationName, string userName, string secret, string? comment,
        CredentialPersistence persistence, CredentialType type)
    {
        ArgumentNullException.ThrowIfNull(applicationName);
        lock (Gate)
        {
            var store = Load();
            store[applicationName] = new Credential
            {
                CredentialType = type,
                ApplicationName = applicationName,
                UserName = userName,
                Password = secret,
                Comment = comment,
            };
            Save(store);
        }
    }

    /// <summary>
    /// Null when no credential has this name, as the Credential Manager answers.
    /// </summary>
    public static Credential? ReadCredential(string applicationName)
    {
        ArgumentNullException.ThrowIfNull(applicationName);
        lock (Gate)
            return Load().TryGetValue(applicationName, out var credential) ? credential : null;
    }

    /// <summary>
    /// Throws when no credential has this name (CredDelete fails with "element not found").
    /// </summary>
    public static void DeleteCredential(string applicationName)
    {
        ArgumentNullException.ThrowIfNull(applicationName);
        lock (Gate)
        {
            var store = Load();
            if (!store.Remove(applicationName))
                throw new InvalidOperationException("Element not found.");
            Save(store);
        }
    }

    private static string StoreFile
    {
        get
        {
            var host = Environment.GetEnvironmentVariable("WINDOWS_HOST");
            if (string.IsNullOrEmpty(host))
                host = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".windows-host");
            return Path.Combine(host, "credentials.json");
        }
    }

    private static Dictionary<string, Credential> Load()
    {
        var file = StoreFile;
        var store = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, Credential>>(File.ReadAllText(file))
            : null;
        return new Dictionary<string, Credential>(store ?? new(), StringComparer.OrdinalIgnoreCase);
    }

    private static void Save(Dictionary<string, Credential> store)
    {
        var file = StoreFile;
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        var temp = file + ".tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(store));
        if (!OperatingSystem.IsWindows())
            File.SetUnixFileMode(temp, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        File.Move(temp, file, true);
    }
}
