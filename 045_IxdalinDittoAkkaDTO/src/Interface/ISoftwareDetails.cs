/*
 * Read-only software inventory of one module type, split into installed and context software. Both
 * are string-keyed dictionaries whose values share one module contract of name, version, group and
 * type.
 */
using System.Collections.Generic;

namespace Ixdalin.Ditto.Akka.DTO.Interface;

public interface ISoftwareDetails
{
    string SoftwareModuleType { get; }

    ISoftwareInstalledDetails Installed { get; }

    ISoftwareContextDetails Context { get; }
}

public interface ISoftwareInstalledDetails
{
    IReadOnlyDictionary<string, ISoftwareModuleDetails> Software { get; }
}

public interface ISoftwareContextDetails
{
    IReadOnlyDictionary<string, ISoftwareModuleDetails> Software { get; }
}

public interface ISoftwareModuleDetails
{
    string Name { get; }

    string Version { get; }

    string Group { get; }

    string Type { get; }
}
