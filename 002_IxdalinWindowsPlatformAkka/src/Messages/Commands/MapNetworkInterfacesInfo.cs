/*
 * Command record that carries only a correlation id, handed to MapData.
 */
using System;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands;

public record MapNetworkInterfacesInfo(Guid correlationId) : MapData(correlationId);
