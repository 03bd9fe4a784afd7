namespace SuperDoctor.Akka.DTO.Interface;

/// <summary>
/// A sensor of the hardware monitor's log: its column name and the unit that name implies.
/// </summary>
public interface ISensorElement
{
    string Name { get; }
    SuperDoctorUnit Unit { get; }
}
