using SuperDoctor.Akka.DTO.Interface;

namespace SuperDoctor.Akka.DTO;

/// <summary>
/// Represents the Sensor.
/// </summary>
public record SensorElement : ISensorElement
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SensorElement"/> record.
    /// </summary>
    /// <param name="name">Name of the Sensor.</param>
    /// <param name="unit">Unit identification for Sensor's value.</param>
    public SensorElement(string name, SuperDoctorUnit unit)
    {
        // Only the name is fixed at construction.
        Name = name;
        // Unit keeps a public setter, so changing it after construction also changes record
        // equality and the hash code.
        Unit = unit;
    }

    /// <summary>
    /// Gets the name of the sensor.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets or sets the unit of measurement for the sensor.
    /// </summary>
    public SuperDoctorUnit Unit { get; set; }
}
