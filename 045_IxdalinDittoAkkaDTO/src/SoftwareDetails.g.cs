namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>Software-specific information about devices</summary>
public record SoftwareDetails : Ditto.Akka.DTO.Interface.ISoftwareDetails
{
    private readonly string _softwareModuleType;
    private readonly Ditto.Akka.DTO.Interface.ISoftwareInstalledDetails _installed;
    private readonly Ditto.Akka.DTO.Interface.ISoftwareContextDetails _context;

    /// <summary>Software-specific information about devices</summary>
    public SoftwareDetails(string softwareModuleType, Ditto.Akka.DTO.Interface.ISoftwareInstalledDetails installed, Ditto.Akka.DTO.Interface.ISoftwareContextDetails context)
    {
        _softwareModuleType = softwareModuleType;
        _installed = installed;
        _context = context;
    }

    /// <summary>Defines which software module type the current device supports. This must be a defined module type from the software-modules feature.</summary>
    public string SoftwareModuleType { get => _softwareModuleType; }

    /// <summary>List of software-modules currently installed on the device grouped according to their software module type.</summary>
    public Ditto.Akka.DTO.Interface.ISoftwareInstalledDetails Installed { get => _installed; }

    /// <summary>Provisioning settings for the device.</summary>
    public Ditto.Akka.DTO.Interface.ISoftwareContextDetails Context { get => _context; }
}
