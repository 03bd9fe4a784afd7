namespace SelreDor.Security.Akka.Messages.Contracts;

/// <summary>
/// Base of every message that carries a correlation id, so a reply can be matched to its request.
/// </summary>
public abstract record MessageIdentifiable<T>(T CorrelationId);
