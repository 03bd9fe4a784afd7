using System;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Commands;

/// <param name="correlationId">correlationId of the software update operation.</param>
public record MapSoftwareUpdatableOperation(Guid correlationId, byte[] content) : MapFromDitto(correlationId, content);
