using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Commands;

/// <summary>
/// Base for the typed map requests. Record equality also compares the runtime type, so derived
/// requests with equal data stay distinct.
/// </summary>
public record MapDittoProtocolPayload<TInfo>
{
    /// <summary>
    /// Creates a new instance of <see cref="MapDittoProtocolPayload{TInfo}"/>.
    /// </summary>
    /// <param name="info">Mapped properties of the <see cref="DittoCommand"/></param>
    /// <param name="command"><see cref="DittoCommand"/></param>
    public MapDittoProtocolPayload(Guid requestorId, string thingId, TInfo info, DittoCommand command)
    {
        RequestorId = requestorId.ThrowIfNull(nameof(requestorId));
        // thingId is the only argument checked for emptiness as well as null.
        ThingId = thingId.ThrowIfNullOrEmpty(nameof(thingId));
        Info = info.ThrowIfNull(nameof(info));
        Command = command.ThrowIfNull(nameof(command));
    }

    /// <summary>
    /// Vereinfachter Konstruktor der intern die Guid für <see cref="RequestorId"/> generiert.
    /// </summary>
    public MapDittoProtocolPayload(string thingId, TInfo info, DittoCommand command) : this(Guid.NewGuid(), thingId, info, command) { }

    /// <summary>
    /// Used to request Ditto for a specific info map.
    /// </summary>
    public Guid RequestorId { get; }

    public string ThingId { get; }
    public TInfo Info { get; }

    public DittoCommand Command { get; }
}
