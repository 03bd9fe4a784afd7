namespace SuperDoctor.Akka.DTO.Interface;

/// <summary>
/// Whether the log's producer runs, and when that was asked.
/// </summary>
public interface IStateElement
{
    DateTimeOffset Ping { get; }
    SuperDoctorState State { get; }
}
