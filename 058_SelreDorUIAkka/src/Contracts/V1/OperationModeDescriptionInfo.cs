/*
 * Key strings for V1 operation mode description entries, one for each of the eleven properties of
 * IOperationModeDescriptionAttributes. Each value equals its constant's name; PACKAGES, written in
 * capitals, holds "Packages".
 */
using System;

namespace SelreDor.UI.Akka.Contracts.V1
{
    internal struct OperationModeDescriptionInfo
    {
        public struct Key
        {
            public const string Name = "Name";
            public const string DisplayName = "DisplayName";
            public const string Version = "Version";
            public const string FileName = "FileName";
            public const string FileNameHash = "FileNameHash";
            public const string Signature = "Signature";
            public const string Timeout = "Timeout";
            public const string DisplayTimeout = "DisplayTimeout";
            public const string EULAFile = "EULAFile";
            public const string EULAFileHash = "EULAFileHash";
            public const string PACKAGES = "Packages";
        }
    }
}
