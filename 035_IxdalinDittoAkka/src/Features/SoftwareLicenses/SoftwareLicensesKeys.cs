/*
 * JSON keys and the definition id for the SoftwareLicenses feature. The licenses key holds license
 * entries whose fields are listed in License. The oemInformation and softwareVersion fields of a
 * license have their sub-keys grouped in the matching OEMInformation and SoftwareVersion structs.
 */
namespace Ixdalin.Ditto.Akka.Features.SoftwareLicenses
{
    internal struct SoftwareLicensesKeys
    {
        public const string Definition = "com.ixdalin.io:SoftwareLicenses:1.0.0";
        public const string Licenses = "licenses";

        public struct License
        {
            public const string LockingCode = "lockingCode";
            public const string ProductFamily = "productFamily";
            public const string ProductSubFamily = "productSubFamily";
            public const string SoftwareVersion = "softwareVersion";
            public const string OEMInformation = "oemInformation";
        }

        public struct OEMInformation
        {
            public const string Manufacturer = "manufacturer";
            public const string Model = "model";
        }

        public struct SoftwareVersion
        {
            public const string Major = "major";
            public const string Minor = "minor";
            public const string Patch = "patch";
            public const string Build = "build";
        }
    }
}
