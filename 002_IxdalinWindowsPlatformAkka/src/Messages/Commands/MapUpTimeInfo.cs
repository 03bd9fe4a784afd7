/*
 * Command record carrying only a correlation id, handed to its MapData base.
 */
using System;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands;

public record MapUpTimeInfo(Guid correlationId) : MapData(correlationId);
