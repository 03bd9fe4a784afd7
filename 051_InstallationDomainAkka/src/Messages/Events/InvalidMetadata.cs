/*
 * Reports metadata that failed validation, with its reason code.
 */
namespace InstallationDomain.Akka.Messages.Events
{
    public class InvalidMetadata
    {
        public InvalidMetadata(InvalidMetadataCode errorCode)
        {
            ErrorCode = errorCode;
        }

        public InvalidMetadataCode ErrorCode { get; }
    }
}
