/*
 * Reads a .txt or .csv sensor log in two ways. Parsed as CSV, the last data row under the last
 * header row becomes a map from column name to reading. Its last write time is also checked to
 * report the producer as RUNNING or DOWN. Both paths run the same file check first and fall back
 * to an empty map or DOWN.
 */
using Ixdalin.Foundation.Collections.Generic;
using CsvHelper;
using SuperDoctor.Akka.DTO;
using SuperDoctor.Akka.DTO.Interface;
using SuperDoctor.Akka.Services.Contract;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SuperDoctor.Akka.Services;

public class LogFileService : ILogFileService
{
    #region Constants

    private const string CSMI = "csmi1";
    private const string CSMI_UPDATED = "csmi1,";
    private const string FIRST_COLUMN_HEADER = "Date";

    private const string TXT_EXTENSION = ".txt";
    private const string CSV_EXTENSION = ".csv";
    #endregion

    #region Properties

    /// <summary>
    /// Builds a new list on each access; the lookup is case-sensitive, so a path ending in .TXT is
    /// rejected.
    /// </summary>
    private static IEnumerable<string> EXTENSIONS_ACCEPTED => new List<string>() { TXT_EXTENSION, CSV_EXTENSION };

    #endregion

    #region ILogFileService

    public IDictionary<string, ISensorReadingDetails> MapLogMostRecentData(string logFile)
    {
        Dictionary<string, ISensorReadingDetails> keyValues = new Dictionary<string, ISensorReadingDetails>();
        if (!LogFileValid(logFile))
            return keyValues;

        using FileStream fs = File.Open(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        using StreamReader sr = new StreamReader(fs);
        using CsvReader csv = new CsvReader(sr, CultureInfo.InvariantCulture, false);
        IList<string> headers = new List<string>();

        // A row starting with Date reloads the headers and discards earlier readings. Any later
        // row replaces the whole map, so rows before the first header are skipped and a file
        // ending on a header row yields an empty map.
        while (csv.Read())
        {
            if (csv.GetField(0) == FIRST_COLUMN_HEADER)
            {
                keyValues = new Dictionary<string, ISensorReadingDetails>();
                headers = ResetHeaders(csv);
            }
            else if (headers.Any())
                keyValues = CollectedMostRecentData(csv, headers);
        }
        return keyValues;
    }

    public SuperDoctorState LogFileProducerStatus(string logFile, int updateIntervalInSeconds)
    {
        return LogFileIsUpdated(logFile, updateIntervalInSeconds) ? SuperDoctorState.RUNNING : SuperDoctorState.DOWN;
    }
    #endregion

    #region Helpers

    /// <summary>
    /// The file counts as updated when its last write is no older than the interval. Example:
    /// interval 30 and now 12:00:30 give a cutoff of 12:00:00; a write at 12:00:10 or exactly
    /// 12:00:00 passes, one at 11:59:59 fails.
    /// </summary>
    private bool LogFileIsUpdated(string logFile, int updateIntervalInSeconds)
    {
        if (!LogFileValid(logFile))
            return false;

        FileInfo fileInfo = new(logFile);
        DateTime now = DateTime.Now;
        DateTime lastWriteTime = fileInfo.LastWriteTime;
        DateTime comparisonTime = now.Subtract(TimeSpan.FromSeconds(updateIntervalInSeconds));
        if (DateTime.Compare(lastWriteTime, comparisonTime) < 0)
            return false;

        return true;
    }

    private bool LogFileValid(string logFile)
    {
        if (string.IsNullOrWhiteSpace(logFile) || !File.Exists(logFile) || !EXTENSIONS_ACCEPTED.Contains(Path.GetExtension(logFile)))
            return false;

        return true;
    }
    #endregion

    #region Helpers - MapLogMostRecentData

    /// <summary>
    /// Keeps the non-blank cells of the header row in order, including Date itself.
    /// </summary>
    private IList<string> ResetHeaders(IReader csv)
    {
        List<string> headers = new List<string>();
        csv.Parser.Record.ForEach(header =>
        {
            if (!string.IsNullOrWhiteSpace(header))
                headers.Add(header);
        });
        return headers;
    }

    /// <summary>
    /// Maps one data row by header index. A header equal to csmi1 is skipped, a header containing
    /// csmi1, has its commas turned into underscores, and a purely numeric header such as 7 becomes
    /// csmi1_7. When two headers give the same key the later column wins, and headers beyond the
    /// row's last field get an empty reading.
    /// </summary>
    private Dictionary<string, ISensorReadingDetails> CollectedMostRecentData(IReader csv, IList<string> headers)
    {
        Dictionary<string, ISensorReadingDetails> keyValues = new Dictionary<string, ISensorReadingDetails>();
        string[] data = csv.Parser.Record;
        for (int i = 0; i < headers.Count(); i++)
        {
            var key = headers[i];

            if (key.Equals(CSMI, StringComparison.OrdinalIgnoreCase))
                continue;

            //Corrections to Header Names
            if (key.Contains(CSMI_UPDATED, StringComparison.OrdinalIgnoreCase))
                key = key.Replace(",", "_");
            key = int.TryParse(key, out _) ? $"{CSMI}_{key}" : key;

            if (keyValues.ContainsKey(key))
                keyValues.Remove(key);
            if (i >= data.Length)
            {
                keyValues.Add(key, ConvertToSensorReadingDetails(key, string.Empty));
                continue;
            }
            keyValues.Add(key, ConvertToSensorReadingDetails(key, data[i]));  
        }
        return keyValues;
    }

    /// <summary>
    /// Splits a cell at parentheses: 45(OK) gives value 45 and extra OK. A cell without one keeps
    /// everything as the value, and text after a second parenthesis is dropped. Blank cells give an
    /// empty value and extra.
    /// </summary>
    private ISensorReadingDetails ConvertToSensorReadingDetails(string key, string data)
    {
        var unit = SuperDoctorUnit.ConvertToSuperDoctorUnit(key);
        string value = string.Empty;
        string extra = string.Empty;
        if (string.IsNullOrWhiteSpace(data))
            return new SensorReadingDetails(new SensorElement(key, unit), value, extra);

        var split = data.Split("(");
        value = split[0];
        if (split.Length > 1)
            extra = split[1].Replace(")", "");
        return new SensorReadingDetails(new SensorElement(key, unit), value, extra);
    }
    #endregion
}
