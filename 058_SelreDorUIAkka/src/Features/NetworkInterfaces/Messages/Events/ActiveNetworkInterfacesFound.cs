/*
 * Event record pairing a correlation Guid with an active-interface count; the scanner publishes it
 * on IComponentBus.
 */
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.CrossCutting.Messages.Contract;

namespace SelreDor.UI.Akka.Features.NetworkInterfaces.Messages.Events;

public sealed record ActiveNetworkInterfacesFound
	(Guid CorrelationId, int NumberActiveNetworkInterfaces)
	: MessageIdentifiable<Guid>(CorrelationId), IMessage;
