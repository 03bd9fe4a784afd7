/*
 * Contract for getting string-keyed software details for a correlation id, returned as a Result of
 * the dictionary or an Exception, plus a bool.
 */
using Ixdalin.Foundation;
using InstallationDomain.Akka.Features.SoftwareComponents.DTO;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Services.Contract;

public interface IOperationSystemMapper {    
    bool TryGetSoftwareInfo(Guid correlationId, out Result<IDictionary<string, ComponentDetails>, Exception> value);
}
