/*
 * Command requesting licence mapping, carrying a correlation id; its topic string is the record's
 * own name.
 */
using System;
using DIP.Akka.Messages.Contract;

namespace DIP.Akka.Features.GARTEVO.Messages.Commands;

public record MapGARTEVOLicenses(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    public static readonly string TOPIC = nameof(MapGARTEVOLicenses);
}
