/*
 * Immutable, value-compared description of the operating system, exposed through
 * IOperationSystemDetails.
 */
using System;

namespace Ixdalin.WindowsPlatform.Akka.DTO;

public sealed record OperationSystemDetails(string Name, string Version, string BuildNumber, string UpdateBuildRevision,
    DateTime InstallDate, long LastBootUpTimeStamp) : Interface.IOperationSystemDetails;
