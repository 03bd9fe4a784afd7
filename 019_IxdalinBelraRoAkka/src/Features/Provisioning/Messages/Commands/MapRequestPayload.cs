/*
 * Internal command holding nothing beyond the correlation id of the request payload to map.
 */
using System;
using Ixdalin.BelraRo.Akka.Messages.Contract;


namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;

internal record MapRequestPayload(Guid correlationId) : MessageIdentifiable<Guid>(correlationId);
