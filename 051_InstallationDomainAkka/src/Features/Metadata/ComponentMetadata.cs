/*
 * String keys for component metadata entries; most keys equal their member names through nameof,
 * while DestinationUrl and BinariesHash map to the shorter keys shown.
 */
namespace InstallationDomain.Akka.Features.Metadata;

public readonly struct ComponentMetadata {

    public readonly struct Key {
        public const string CliExecutable = nameof(CliExecutable);
        public const string Version = nameof(Version);
        public const string PreInstallDepends = nameof(PreInstallDepends);
        public const string PostInstallDepends = nameof(PostInstallDepends);
        public const string Reboot = nameof(Reboot);
        public const string DisplayName = nameof(DisplayName);
        public const string DestinationUrl = "Url";
        public const string BinariesHash = "Hash";
    }
}
