/*
 * Command record carrying a correlation id plus the name of one service.
 */
using System;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands;

public record MapServiceInfo(Guid CorrelationId, string ServiceName) : MapData(CorrelationId);
