/*
 * Command record carrying only a correlation id, passed on to MapData.
 */
using System;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands;

public record MapServicesInfo(Guid CorrelationId) : MapData(CorrelationId);
