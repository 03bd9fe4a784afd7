// Stand-in for the enums of the Windows registry API (Microsoft.Win32.Registry), with the members the product uses.
namespace Microsoft.Win32;

public enum RegistryHive
{
    ClassesRoot = unchecked((int)0x80000000),
    CurrentUser = unchecked((int)0x80000001),
    LocalMachine = unchecked((int)0x80000002),
    Users = unchecked((int)0x80000003),
    CurrentConfig = unchecked((int)0x80000005),
}

/// <summary>
/// The stand-in keeps one view: the 64-bit one. 32-bit entries live under the explicit Wow6432Node paths.
/// </summary>
public enum RegistryView
{
    Default = 0,
    Registry64 = 0x0100,
    Registry32 = 0x0200,
}

public enum RegistryValueKind
{
    Unknown = 0,
    String = 1,
    ExpandString = 2,
    Binary = 3,
    DWord = 4,
    MultiString = 7,
    QWord = 11,
    None = -1,
}

public enum RegistryKeyPermissionCheck
{
    Default = 0,
    ReadSubTree = 1,
    ReadWriteSubTree = 2,
}
