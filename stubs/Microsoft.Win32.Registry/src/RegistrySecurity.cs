// Stand-in for the registry's access-control types (System.Security.AccessControl.RegistrySecurity,
// RegistryAccessRule, RegistryRights): the rules a caller sets are kept with the key; they are not enforced.
namespace System.Security.AccessControl;

[Flags]
public enum RegistryRights
{
    QueryValues = 1,
    SetValue = 2,
    CreateSubKey = 4,
    EnumerateSubKeys = 8,
    Notify = 16,
    CreateLink = 32,
    Delete = 65536,
    ReadPermissions = 131072,
    WriteKey = 131078,
    ExecuteKey = 131097,
    ReadKey = 131097,
    ChangePermissions = 262144,
    TakeOwnership = 524288,
    FullControl = 983103,
}

public sealed class RegistryAccessRule
{
    public RegistryAccessRule(string identity, RegistryRights registryRights, InheritanceFlags inheritanceFlags,
        PropagationFlags propagationFlags, AccessControlType type)
    {
        Identity = identity;
        RegistryRights = registryRights;
        InheritanceFlags = inheritanceFlags;
        PropagationFlags = propagationFlags;
        AccessControlType = type;
    }

    public string Identity { get; }
    public RegistryRights RegistryRights { get; }
    public InheritanceFlags InheritanceFlags { get; }
    public PropagationFlags PropagationFlags { get; }
    public AccessControlType AccessControlType { get; }
}

public sealed class RegistrySecurity
{
    internal List<RegistryAccessRule> Rules { get; } = new();

    /// <summary>
    /// Appends each rule as given, duplicates included, and checks nothing; the public class merges
    /// the rule into the key's access control list.
    /// </summary>
    public void AddAccessRule(RegistryAccessRule rule) => Rules.Add(rule);
}
