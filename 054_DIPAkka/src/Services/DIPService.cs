/*
 * Builds DIPSystemDetails from hardware information and enriches them from a CSV table keyed by a
 * type code taken from the serial number. CreateDIPSystemInformation first calls
 * TryReadSerialNumberMappingTable, which loads the table once into an instance field that later
 * calls reuse. The fixed vendor and software id and the mapped fields are used only on a match;
 * otherwise the hardware manufacturer and default id are kept and the mapped fields stay null.
 */
using System;
using DIP.Akka.DTO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Serilog;
using Ixdalin.Foundation;
using CsvHelper;
using CsvHelper.Configuration.Attributes;
using DIP.Akka.Services.Contract;
using System.IO;
using System.IO.Abstractions;
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace DIP.Akka.Services;

public class DIPService : IDIPService
{
    private readonly IFile _fileAccess;
    /// <summary>
    /// Null until a read succeeds. Once it holds rows, it is reused for every later call on this
    /// instance.
    /// </summary>
    private IDictionary<int, TypeCodeTableRecord>? _typeCodeMappingTable;

    public DIPService(IFile fileAccess)
    {
        _fileAccess = fileAccess.ThrowIfNull(nameof(fileAccess));
    }

    public DIPSystemDetails CreateDIPSystemInformation(string serialNumberMappingTableFile, IHardwareDetails hardwareInfo)
    {
        if (String.IsNullOrWhiteSpace(serialNumberMappingTableFile))
        {
            throw new ArgumentException("value is null or empty.", nameof(serialNumberMappingTableFile));
        }

        hardwareInfo.ThrowIfNull(nameof(hardwareInfo));

        string? ctn = null;
        string? familyName = null;
        string? chassisType = null;
        string vendor = hardwareInfo.Manufacturer;
        string softwareId = @"SelreDor";

        if (TryReadSerialNumberMappingTable(serialNumberMappingTableFile) && hardwareInfo.SerialNumber.Length == 18)
        {
            // Substring(3, 4) takes characters 3 to 6 (zero-based). For example, "0123" parses to
            // type code 123. A non-numeric slice skips the mapping. The null-forgiving access
            // holds because a true result from the read means the table was assigned.
            if (
                int.TryParse(hardwareInfo.SerialNumber.Substring(3, 4), out var typeCode)
                && _typeCodeMappingTable!.ContainsKey(typeCode)
               )
            {
                var mappingTableDetails = _typeCodeMappingTable[typeCode];

                vendor = @"Ixdalin Security Systems";
                softwareId = @"DivarIP";
                ctn = mappingTableDetails.CTN;
                familyName = mappingTableDetails.FamilyName;
                chassisType = mappingTableDetails.ChassisType;
            }
        }

        var systemDetails = new DIPSystemDetails(
            vendor,
            hardwareInfo.SerialNumber,
            softwareId,
            hardwareInfo.SystemSKUNumber,
            hardwareInfo.DNSHostName,
            hardwareInfo.CPU,
            hardwareInfo.RAM,
            chassisType,
            familyName,
            ctn
        );
        return systemDetails;
    }

    private bool TryReadSerialNumberMappingTable(string serialNumberMappingTableFile)
    {
        // Only a non-empty cached table skips the read. An empty table is read from the file again
        // on each call.
        if (_typeCodeMappingTable != null && _typeCodeMappingTable.Any())
        {
            return true;
        }

        try
        {
            using var streamReader = _fileAccess.OpenRead(serialNumberMappingTableFile);
            using var textReader = new StreamReader(streamReader);
            using var reader = new CsvReader(textReader, CultureInfo.InvariantCulture);
            var typeCodeRecords = reader.GetRecords<TypeCodeTableRecord>();

            // GetRecords is lazy, so rows are parsed here while the readers are still open. A
            // repeated type code makes ToDictionary throw, which lands in the catch and leaves the
            // field unchanged.
            _typeCodeMappingTable = typeCodeRecords.ToDictionary(records => records.TypeCode);
        }
        catch (Exception exception)
        {
            // Open, parse and duplicate-key errors are logged and turned into false, so the caller
            // falls back to unmapped details instead of throwing.
            Log.Logger?.Error(exception, $"Reading {serialNumberMappingTableFile} failed.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shape of one CSV row. The Name attributes bind each property to a header title, so
    /// ChassisType is read from the "Icon" column.
    /// </summary>
    sealed class TypeCodeTableRecord
    {
        internal const string TypeCodeHeader = @"Type Code";
        internal const string CtnHeader = @"CTN";
        internal const string FamilyNameHeader = @"Family name";
        internal const string ChassisTypeHeader = @"Icon";

        [Name(TypeCodeHeader)]
        public int TypeCode { get; set; }

        [Name(CtnHeader)]
        public string? CTN { get; set; }

        [Name(FamilyNameHeader)]
        public string? FamilyName { get; set; }

        [Name(ChassisTypeHeader)]
        public string? ChassisType { get; set; }
    }
}
