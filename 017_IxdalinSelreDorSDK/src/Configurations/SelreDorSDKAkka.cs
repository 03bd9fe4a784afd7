/*
 * Groups the pub/sub topic names as constants, nested in structs that serve only as namespaces;
 * each value equals its own identifier.
 */
using Ixdalin.SelreDor.SDK.Akka.Actors;

namespace Ixdalin.SelreDor.SDK.Configurations
{
    public struct SelreDorSDKAkka
    {
        public struct Topics
        {
            public struct Events
            {
                /// <summary>
                /// nameof gives the bare name, so each topic string matches the actors' Publish
                /// calls, e.g. OperationModeCollected.
                /// </summary>
                public const string MappedPackagesInstalled = nameof(MappedPackagesInstalled);
                public const string MappedSystemHardwareDetails = nameof(MappedSystemHardwareDetails);
                public const string OperationModeCollected = nameof(OperationModeCollected);                
                public const string OperationModePersisted = nameof(OperationModePersisted);
                public const string PackageInstallationUpdated = nameof(PackageInstallationUpdated);
            }
        }
    }
}
