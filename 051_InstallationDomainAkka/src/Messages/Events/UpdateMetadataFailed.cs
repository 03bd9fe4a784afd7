/*
 * Reports a failed metadata update by Guid, with the file involved and the failure code.
 */
using System;

namespace InstallationDomain.Akka.Messages.Events
{
    [Serializable]
    public class UpdateMetadataFailed
    {
        public UpdateMetadataFailed(Guid guid, string file, UpdateMetadataErrorCode errorCode)
        {
            Guid = guid;
            File = file;
            ErrorCode = errorCode;
        }
        public Guid Guid { get; }
        public string File { get; }
        public UpdateMetadataErrorCode ErrorCode { get; }
    }
}
