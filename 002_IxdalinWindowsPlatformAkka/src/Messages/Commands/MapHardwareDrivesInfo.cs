/*
 * Command record whose correlation id is passed straight to MapData's constructor.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands;

using System;

using Contract;

public record MapHardwareDrivesInfo(Guid correlationId) : MapData(correlationId);
