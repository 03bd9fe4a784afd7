/*
 * Positional record grouping the details of one install operation: component name and version,
 * file name, URL, expected SHA-256 and a timeout.
 */
using System;
namespace Ixdalin.BelraRo.Akka.Features.Software.DTOs;
public record InstallOperationDetails(
    string Path,
    string CorrelationID,
    string ComponentName,
    string ComponentVersion,
    string Filename,
    string URL,
    string FileSHA256,
    TimeSpan Timeout
);
