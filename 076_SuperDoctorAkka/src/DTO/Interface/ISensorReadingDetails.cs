namespace SuperDoctor.Akka.DTO.Interface;

/// <summary>
/// One sensor's latest reading: the value and the rating in brackets beside it, both as logged.
/// </summary>
public interface ISensorReadingDetails
{
    ISensorElement Sensor { get; }
    string Value { get; }
    string Rating { get; }
}
