namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>The context software for the selected software module of that device..</summary>
public record SoftwareUpdatableOperationResult : Ditto.Akka.DTO.Interface.ISoftwareUpdatableOperationResult, Ditto.Akka.DTO.Interface.IDittoSpecification
{
    private readonly string _correlactionId;
    private readonly string _name;
    private readonly string _version;
    private readonly string _timeout;
    private readonly string _url;
    private readonly string _path;

    /// <summary>The context software for the selected software module of that device..</summary>
    public SoftwareUpdatableOperationResult(string path, string correlactionId, string name, string version, string timeout, string url)
    {
        _path = path;
        _correlactionId = correlactionId;
        _name = name;
        _version = version;
        _timeout = timeout;
        _url = url;
    }

    /// <summary>Message correlation id.</summary>
    public string CorrelactionId { get => _correlactionId; }

    /// <summary>Name of software-module.</summary>
    public string Name { get => _name; }

    /// <summary>Version of the software-module. (ex. 2.15.1)</summary>
    public string Version { get => _version; }

    /// <summary>Timeout.</summary>
    public string Timeout { get => _timeout; }

    /// <summary>URL.</summary>
    public string Url { get => _url; }

    /// <summary>Path.</summary>
    public string Path { get => _path; }
}
