/*
 * Holds, as string constants, the JSON property names used as keys in Scoop app manifests, such as
 * version, hash and url, along with the pre- and post-install dependency lists.
 */
namespace Ixdalin.Scoop.Akka.Features.Manifest;

public readonly struct ScoopManifest
{
    public readonly struct Key
    {
        public const string Bin = @"bin";
        public const string Version = "version";
        public const string PreInstallDepends = "pre-install-dependencies";
        public const string PostInstallDepends = "post-install-dependencies";
        public const string Reboot = "reboot";
        public const string Description = "description";
        public const string Url = "url";
        public const string Hash = "hash";
    }
}
