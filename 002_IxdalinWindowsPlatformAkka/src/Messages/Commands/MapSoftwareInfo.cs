/*
 * Command record that holds just a correlation id, given to MapData.
 */
using System;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands;

public record MapSoftwareInfo(Guid correlationId) : MapData(correlationId);
