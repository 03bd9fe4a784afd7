namespace DIP.Akka.Messages.Queries;

/// <summary>
///  Message Queries class for mapping detail for checking if DIP 3.0
/// </summary>
public record MapDIPSystemDetails(Guid RequestorId)
{
    /// <summary>
    /// Without an id, a new random Guid identifies the request.
    /// </summary>
    public MapDIPSystemDetails() : this(Guid.NewGuid())
    {
    }
}
