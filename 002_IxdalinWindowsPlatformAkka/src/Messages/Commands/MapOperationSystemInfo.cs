/*
 * Command record carrying just a correlation id, passed to its MapData base.
 */
using System;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands;

public record MapOperationSystemInfo(Guid correlationId) : MapData(correlationId);
