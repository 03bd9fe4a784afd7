/*
 * Internal command record identified by its correlation Guid through MessageIdentifiable.
 */
using SelreDor.UI.CrossCutting.Messages.Contract;

namespace SelreDor.UI.Akka.Features.NetworkInterfaces.Messages.Commands;

internal sealed record ScanNetworkInterfaces
	(Guid CorrelationId)
	: MessageIdentifiable<Guid>(CorrelationId);
