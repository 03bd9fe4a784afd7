/*
 * Event carrying only a correlation id, signalling that provisioning startup was delayed.
 */
using System;
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;

public record ProvisionStartupDelayed(Guid correlationId) : MessageIdentifiable<Guid>(correlationId);
