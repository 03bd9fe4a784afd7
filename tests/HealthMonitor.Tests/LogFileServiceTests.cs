/*
 * Checks LogFileService directly on files written to a temporary folder made for each test
 * instance, with no actors involved.
 */
using SuperDoctor.Akka;
using SuperDoctor.Akka.Services;

namespace HealthMonitor.Tests;

/// <summary>
/// How 076's LogFileService reads the hardware monitor's CSV log.
/// </summary>
public class LogFileServiceTests
{
    private readonly string _folder = Directory.CreateTempSubdirectory("superdoctor-").FullName;

    [Fact]
    public void The_last_row_under_the_last_header_gives_the_readings_with_the_header_names_corrected()
    {
        var logFile = Path.Combine(_folder, "log.txt");
        // The second header replaces the first, so Old Temp is gone. The bare 7 after csmi1
        // becomes csmi1_7 and the quoted csmi1,2 becomes csmi1_2, while the csmi1 column itself
        // and the empty last header give no key.
        File.WriteAllLines(logFile, [
            "Date,Old Temp",
            "2026/05/04,30(OK)",
            "Date,CPU Temp,csmi1,7,\"csmi1,2\",Chassis,",
            "2026/05/04,44(OK),skipped,1(OK),2(Bad),Closed,",
            "2026/05/05,46(Critical),skipped,1(OK)"]);

        var readings = new LogFileService().MapLogMostRecentData(logFile);

        // Ordinal order puts upper-case names before csmi1_*. The last row is shorter than the
        // header, so csmi1_2 and Chassis read empty even though the row above had values.
        Assert.Equal(["CPU Temp", "Chassis", "Date", "csmi1_2", "csmi1_7"], readings.Keys.Order(StringComparer.Ordinal));
        Assert.Equal(("46", "Critical"), (readings["CPU Temp"].Value, readings["CPU Temp"].Rating));
        Assert.Equal(("1", "OK"), (readings["csmi1_7"].Value, readings["csmi1_7"].Rating));
        Assert.Equal(("", ""), (readings["csmi1_2"].Value, readings["Chassis"].Value));
        Assert.Equal(("2026/05/05", ""), (readings["Date"].Value, readings["Date"].Rating));
        Assert.Equal(SuperDoctorUnit.CELSIUS, readings["CPU Temp"].Sensor.Unit);
    }

    [Fact]
    public void A_missing_file_or_one_of_another_kind_has_no_readings_and_a_down_producer()
    {
        var other = Path.Combine(_folder, "log.json");
        // Valid CSV content under a .json name is still refused, as is a file that does not exist.
        File.WriteAllLines(other, ["Date,CPU Temp", "2026/05/04,44(OK)"]);
        var service = new LogFileService();

        Assert.Empty(service.MapLogMostRecentData(other));
        Assert.Empty(service.MapLogMostRecentData(Path.Combine(_folder, "none.csv")));
        Assert.Equal(SuperDoctorState.DOWN, service.LogFileProducerStatus(other, 120));
        Assert.Equal(SuperDoctorState.DOWN, service.LogFileProducerStatus(Path.Combine(_folder, "none.csv"), 120));
    }
}
