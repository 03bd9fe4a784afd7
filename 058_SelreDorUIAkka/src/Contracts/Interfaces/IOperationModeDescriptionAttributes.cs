/*
 * Mutable operation mode description attributes: name, version, file and hash, signature,
 * timeouts, EULA file and hash, and package names. An implementation converts them into an
 * OperationModeDescription value. Because Packages is a HashSet, duplicate package names collapse.
 */
using static SelreDor.UI.Akka.ValueObjects;
using System;
using System.Collections.Generic;

namespace SelreDor.UI.Akka.Contracts.Interfaces
{
    public interface IOperationModeDescriptionAttributes
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Version { get; set; }
        public string Filename { get; set; }
        public string FileNameHash { get; set; }
        public string Signature { get; set; }
        public TimeSpan Timeout { get; set; }
        public TimeSpan DisplayTimeout { get; set; }
        public string EULAFile { get; set; }
        public string EULAFileHash { get; set; }
        public HashSet<string> Packages { get; set; }

        public OperationModeDescription ToOperationModeDescription();
    }
}
