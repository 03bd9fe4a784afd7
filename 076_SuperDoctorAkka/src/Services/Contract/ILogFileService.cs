using SuperDoctor.Akka.DTO.Interface;

namespace SuperDoctor.Akka.Services.Contract;

/// <summary>
/// Reads the hardware monitor's log file: its most recent readings, and whether it is still written.
/// </summary>
public interface ILogFileService
{
    IDictionary<string, ISensorReadingDetails> MapLogMostRecentData(string logFile);
    SuperDoctorState LogFileProducerStatus(string logFile, int updateIntervalInSeconds);
}
