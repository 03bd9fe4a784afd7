/*
 * Holds one company linked to a user, with remote id, name, role and verified flag.
 */
namespace SelreDor.UI.Akka.Features.CloudProvider.DTOs;

public sealed record UserCompanyDetails(string RemoteId, string Name, string UserRole, bool Verified);
