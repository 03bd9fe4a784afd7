namespace SuperDoctor.Akka.DTO.Interface;

/// <summary>
/// The state with the latest readings, keyed by sensor name.
/// </summary>
public interface IStatusDetails : IStateElement
{
    IReadOnlyDictionary<string, ISensorReadingDetails> Sensors { get; }
}
