/*
 * Immutable record describing one software component: its name, metadata file name, timeout, EULA
 * file, EULA file hash and hash. The parameterless constructor yields an empty component with
 * empty strings and TimeSpan.Zero. Package summaries use that empty component when no component is
 * listed.
 */
using SelreDor.UI.Akka.ValueObject.Contract;

namespace SelreDor.UI.Akka.ValueObject;

public record SoftwareComponent : ISoftwareComponent
{
    public SoftwareComponent()
        : this(string.Empty, string.Empty, TimeSpan.Zero, string.Empty, string.Empty, string.Empty)
    {
    }

    public SoftwareComponent(string name, string metadataFilename, TimeSpan timeout, string eulaFile,
        string eulaFileHash,
        string hash)
    {
        Name = name;
        MetadataFilename = metadataFilename;
        Timeout = timeout;
        EULAFile = eulaFile;
        EULAFileHash = eulaFileHash;
        Hash = hash;
    }

    public string Name { get; }
    public string MetadataFilename { get; }
    public TimeSpan Timeout { get; }
    public string EULAFile { get; }
    public string EULAFileHash { get; }
    public string Hash { get; }
}
