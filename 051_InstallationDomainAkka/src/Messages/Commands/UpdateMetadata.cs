/*
 * Requests a metadata update for a component from a metadata file URL, and derives that URL's
 * prefix and its validity once, at construction.
 */
using InstallationDomain.Akka.FileSystem.File;

namespace InstallationDomain.Akka.Messages.Commands
{
    [Serializable]
    public class UpdateMetadata : IEquatable<UpdateMetadata>
    {
        public Guid Guid { get; }

        public string ComponentName { get; }

        public string MetadataFileUrl { get; }
        public string MetadataFilePrefixUrl { get; }

        public bool IsValid { get; }

        public UpdateMetadata(Guid guid, string comnponentName, string metadataFileUrl)
        {
            Guid = guid;
            ComponentName = comnponentName;
            MetadataFileUrl = metadataFileUrl;
            // Backslashes become forward slashes, and a null URL is treated as empty, so the split
            // below never sees null.
            var slashedMetadataFileUrl = (MetadataFileUrl ?? string.Empty).Replace('\\','/');
            var removedPath = slashedMetadataFileUrl.Split('/').TakeLast(2).Aggregate((aggregate, next) => aggregate + "/" + next);
            MetadataFilePrefixUrl = removedPath.Length == 0 ? slashedMetadataFileUrl : slashedMetadataFileUrl.Replace(removedPath,"");
            // Requires a non-empty Guid, a non-blank name and URL, and an extension accepted by
            // CompressedFileExtensions.
            IsValid = guid != Guid.Empty && !string.IsNullOrWhiteSpace(ComponentName) && !string.IsNullOrWhiteSpace(MetadataFileUrl) && CompressedFileExtensions.IsExtensionSupported(metadataFileUrl);
        }

        public bool Equals(UpdateMetadata? other) => other != null && Guid == other.Guid && ComponentName == other.ComponentName && MetadataFileUrl == other.MetadataFileUrl;
        /// <summary>
        /// Hashing only Guid stays consistent with Equals, because equal instances always share a
        /// Guid.
        /// </summary>
        public override int GetHashCode() => Guid.GetHashCode();
    }
}
