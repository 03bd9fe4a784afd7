/*
 * Installed software reported by the Windows platform, keyed by string, with each entry exposing
 * its name, version and publisher as strings.
 */
using System.Collections.Generic;

namespace Ixdalin.WindowsPlatform.Akka.DTO.Interface;

public interface ISoftwaresDetails
{
    IReadOnlyDictionary<string, ISoftwareDetails> Softwares { get; }
}

public interface ISoftwareDetails
{
    string Name { get; }

    string Version { get; }

    string Publisher { get; }
}
