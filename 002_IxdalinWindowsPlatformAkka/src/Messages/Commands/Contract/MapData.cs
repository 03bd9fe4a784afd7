using Ixdalin.WindowsPlatform.Akka.Messages.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;

/// <summary>
///     Represents a Map Data Message for an Actor model.
/// </summary>
/// <param name="CorrelationId">The unique identifier (Id) of this Map Data Message.</param>
public record MapData(Guid CorrelationId) : MessageIdentifiable<Guid>(CorrelationId);
