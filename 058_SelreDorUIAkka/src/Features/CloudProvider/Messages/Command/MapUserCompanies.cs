/*
 * Command carrying a user's credentials for mapping their companies, keyed by a correlation id.
 */
using SelreDor.UI.CrossCutting.Messages.Contract;

namespace SelreDor.UI.Akka.Features.CloudProvider.Messages.Command;

public sealed record MapUserCompanies(Guid CorrelationId, string UserName, string Password) : MessageIdentifiable<Guid>(CorrelationId);
