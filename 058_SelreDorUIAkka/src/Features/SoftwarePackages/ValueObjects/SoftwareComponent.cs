/*
 * Immutable value describing a software component: name, metadata filename, timeout, EULA file and
 * its hash, and a component hash. The fields are readonly and exposed only through get-only
 * properties. As a record, it compares equal by these field values.
 */
using System;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.ValueObjects
{
    public sealed record SoftwareComponent
    {
        private readonly string _name;
        private readonly string _metadataFilename;
        private readonly TimeSpan _timeout;
        private readonly string _eulaFile;
        private readonly string _eulaFileHash;
        private readonly string _hash;

        public SoftwareComponent(string name, string metadataFilename, TimeSpan timeout, string eulaFile, string eulaFileHash, string hash)
        {
            _name = name;
            _metadataFilename = metadataFilename;
            _timeout = timeout;
            _eulaFile = eulaFile;
            _eulaFileHash = eulaFileHash;
            _hash = hash;
        }
        /// <summary>
        /// The parameterless form gives empty strings and a zero timeout instead of nulls.
        /// </summary>
        public SoftwareComponent() : this(string.Empty, string.Empty, TimeSpan.Zero, string.Empty, string.Empty, string.Empty)
        {
        }

        public string Name => _name;
        public string MetadataFilename => _metadataFilename;
        public TimeSpan Timeout => _timeout;
        public string EULAFile => _eulaFile;
        public string EULAFileHash => _eulaFileHash;
        public string Hash => _hash;
    }
}
