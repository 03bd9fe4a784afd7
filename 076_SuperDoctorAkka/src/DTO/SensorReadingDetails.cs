using SuperDoctor.Akka.DTO.Interface;

namespace SuperDoctor.Akka.DTO;

/// <summary>
/// Represents the sensor reading details.
/// </summary>
public record SensorReadingDetails : ISensorReadingDetails
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SensorReadingDetails"/> record.
    /// </summary>
    /// <param name="sensor">Details of the sensor element</param>
    /// <param name="value">Sensor reading value.</param>
    /// <param name="rating">Rating of the sensor reading.</param>
    public SensorReadingDetails(ISensorElement sensor, string value, string rating)
    {
        // No argument is checked, so a null sensor, value or rating is stored as given. Value and
        // rating stay raw strings and are never parsed here.
        Sensor = sensor;
        Value = value;
        Rating = rating;
    }

    /// <summary>
    /// Gets the sensor element.
    /// </summary>
    public ISensorElement Sensor { get; }

    /// <summary>
    /// Gets the value.
    /// </summary>
    public string Value { get; }

    /// <summary>
    /// Gets the rating.
    /// </summary>
    public string Rating { get; }
}
