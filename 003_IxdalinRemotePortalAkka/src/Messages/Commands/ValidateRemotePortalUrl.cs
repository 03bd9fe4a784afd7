/*
 * Command carrying a remote portal URL to check, tagged with a correlation id.
 */
using Ixdalin.RemotePortal.Akka.Messages.Contract;

namespace Ixdalin.RemotePortal.Akka.Messages.Commands;

public sealed record ValidateRemotePortalUrl(Guid CorrelationId, string Url) : MessageIdentifiable<Guid>(CorrelationId);
