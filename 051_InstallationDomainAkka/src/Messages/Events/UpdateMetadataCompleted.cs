/*
 * Reports a finished metadata update by Guid and the local path of the resulting file.
 */
using System;
using System.Net.Http;

namespace InstallationDomain.Akka.Messages.Events
{
    [Serializable]
    public class UpdateMetadataCompleted
    {
        public UpdateMetadataCompleted(Guid guid, string localFilePath)
        {
            Guid = guid;
            LocalFilePath = localFilePath;
        }
        public HttpContent HttpContent { get; }
        public Guid Guid { get; }
        public string LocalFilePath { get; }
    }
}
