/*
 * Defines the key strings used to look up licence fields, nested to match the structure. Each
 * string equals its constant's name.
 */
namespace DIP.Akka.Features.GARTEVO;

/// <summary>
/// A struct with constants only, holding no instance data; it serves just to group the key names.
/// </summary>
internal struct GARTEVOKeys
{
    internal struct License
    {
        public const string LockingCode = "LockingCode";
        public const string ProductFamily = "ProductFamily";
        public const string ProductSubFamily = "ProductSubFamily";
        /// <summary>
        /// SoftwareVersion and OemInformation name parent entries. Their child keys are in the
        /// nested structs below.
        /// </summary>
        public const string SoftwareVersion = "SoftwareVersion";
        public const string OemInformation = "OemInformation";

        /// <summary>
        /// Sub-keys of OemInformation, matching Manufacturer and Model in GARTEVOLicenseDetails.
        /// </summary>
        public struct OemInformationKeys
        {
            public const string Manufacturer = "Manufacturer";
            public const string Model = "Model";
        }

        /// <summary>
        /// Sub-keys of SoftwareVersion, one per version number in GARTEVOLicenseDetails.
        /// </summary>
        public struct SoftwareVersionKeys
        {
            public const string Major = "Major";
            public const string Minor = "Minor";
            public const string Build = "Build";
            public const string Revision = "Revision";
            public const string MajorRevision = "MajorRevision";
            public const string MinorRevision = "MinorRevision";
        }
    }
}
