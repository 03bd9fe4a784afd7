/*
 * Read-only operating systems reported by the Windows platform, in a string-keyed dictionary whose
 * entries give name, version and build number.
 */
using System.Collections.Generic;

namespace Ixdalin.WindowsPlatform.Akka.DTO.Interface;

public interface IOperationSystemsDetails
{
    IReadOnlyDictionary<string, IOperationSystemDetails> OperationSystems { get; }
}

public interface IOperationSystemDetails
{
    string Name { get; }

    string Version { get; }

    string BuildNumber { get; }
}
