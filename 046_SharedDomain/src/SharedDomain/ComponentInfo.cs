/*
 * Groups component setting key names as string constants under a nested Key struct, and each
 * constant's value equals its own member name.
 */
namespace SharedDomain;

public struct ComponentInfo
{
    public struct Key
    {
        public const string CliExecutable = "CliExecutable";
        public const string Version       = "Version";
        public const string PreInstallDepends = "PreInstallDepends";
        public const string PostInstallDepends = "PostInstallDepends";
        public const string Reboot = "Reboot";
    }
}
