/*
 * Key strings for V1 package description entries, covering both package-level and component-level
 * keys. Several values differ from their constant names: Name holds PackageName, Version holds
 * PackageVersion and Hash holds Sha256. Lookups must therefore use the constants, not the names.
 */
namespace SelreDor.UI.Akka.Contracts.V1
{
    internal readonly struct PackageDescriptionInfoAttributes
    {
        public struct Key
        {
            public const string Name = "PackageName";
            public const string Version = "PackageVersion";
            public const string SoftwareModuleTypes = "SoftwareModuleTypes";
            public const string SoftwareComponents = "SoftwareComponents";
            public const string ComponentName = "ComponentName";
            public const string ComponentVersion = "ComponentVersion"; 
            public const string FileName = "FileName";
            public const string Timeout = "Timeout";
            public const string EULAFile = "EULAFile";
            public const string EULAFileHash = "EULAFileHash";
            public const string Hash = "Sha256";
        }
    }
}
