/*
 * Lists metadata validation failure reasons; ExtractionErrorCode converts them by their Name
 * strings.
 */
using System.Dynamic;

namespace InstallationDomain.Akka.Messages.Events
{
    public class InvalidMetadataCode : Ixdalin.Foundation.Enumeration
    {
        public static readonly InvalidMetadataCode CORRUPTED = new InvalidMetadataCode(1, "CORRUPTED");
        public static readonly InvalidMetadataCode METADATA_MISSING = new InvalidMetadataCode(2, "METADATA_MISSING");

        public InvalidMetadataCode() : base() { }

        private InvalidMetadataCode(int value, string name) : base(value, name)
        {
        }
    }
}
