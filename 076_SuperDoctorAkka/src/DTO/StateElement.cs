using SuperDoctor.Akka.DTO.Interface;

namespace SuperDoctor.Akka.DTO;

/// <summary>
/// Represents the Sensors state.
/// </summary>
public record StateElement : IStateElement
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StateElement"/> record.
    /// </summary>
    /// <param name="ping">The ping date</param>
    /// <param name="state">SuperDoctor Status</param>
    public StateElement(DateTimeOffset ping, SuperDoctorState state)
    {
        // Ping is stored as given and this record never reads the clock, so the caller decides
        // which moment the state refers to.
        Ping = ping;
        State = state;
    }

    /// <summary>
    /// Gets the ping date.
    /// </summary>
    public DateTimeOffset Ping { get; }

    /// <summary>
    /// Gets the SuperDoctor's state.
    /// </summary>
    public SuperDoctorState State { get; }
}
