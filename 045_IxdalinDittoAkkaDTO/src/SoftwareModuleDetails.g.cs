namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>Minimalistic and generic software module representation.</summary>
public record SoftwareModuleDetails : Ditto.Akka.DTO.Interface.ISoftwareModuleDetails
{
    private readonly string _name;
    private readonly string _version;
    private readonly string _group;
    private readonly string _type;

    /// <summary>Minimalistic and generic software module representation.</summary>
    public SoftwareModuleDetails(string name, string version, string group, string type = null)
    {
        _name = name;
        _version = version;
        _group = group;
        _type = type;
    }

    /// <summary>Name of software-module.</summary>
    public string Name { get => _name; }

    /// <summary>Version of the software-module. (ex. 2.15.1)</summary>
    public string Version { get => _version; }

    /// <summary>Optional additional grouping besides name, version and type.</summary>
    public string Group { get => _group; }

    /// <summary>Denotes the type of the software component the software-module represents.</summary>
    public string Type { get => _type; }
}
