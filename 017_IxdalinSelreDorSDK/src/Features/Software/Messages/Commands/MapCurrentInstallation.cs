/*
 * Command holding only a correlation id; unlike the other commands here, it has no timeout.
 */
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;

public sealed record MapCurrentInstallation(Guid CorrelationId) : MessageIdentifiable<Guid>(CorrelationId);
