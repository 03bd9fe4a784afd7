namespace DIP.Akka.Features.Hardware.Services
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Abstractions;
    using System.Linq;
    using CsvHelper;
    using CsvHelper.Configuration.Attributes;
    using DIP.Akka.Features.Hardware.DTO;
    using DIP.Akka.Features.Hardware.Services.Contract;
    using DIP.Akka.Features.Hardware.ValueObject;

    /// <summary>
    /// Implementation of IDIPHardwareService interface defined methods.
    /// </summary>
    public class DIPHardwareService : IDIPHardwareService
    {
        private readonly IFile _fileAccess;
        /// <summary>
        /// The table is filled on the first successful read and reused afterwards, so only the file
        /// named in that first call is ever read. Later calls that name another file get the cached
        /// table.
        /// </summary>
        private IDictionary<int, TypeCodeTableRecord> _typeCodeMappingTable;

        /// <summary>
        /// Initializes a new instance of the <see cref="DIPHardwareService"/> class.
        /// </summary>
        /// <param name="fileAccess">File access instance of <see cref="IFile"/>.</param>
        public DIPHardwareService(IFile fileAccess)
        {
            ArgumentNullException.ThrowIfNull(fileAccess);
            _fileAccess = fileAccess;
        }

        /// <inheritdoc/>
        public DIPHardwareDetails MapDIPHardwareDetails(string serialNumberMappingTableFile, DipHardware hardwareInfo, long lastBootUpTimeStamp)
        {
            ArgumentNullException.ThrowIfNull(hardwareInfo);
            if (string.IsNullOrWhiteSpace(serialNumberMappingTableFile))
            {
                throw new ArgumentException("value is null or empty.", nameof(serialNumberMappingTableFile));
            }

            string ctn = null;
            string familyName = null;
            string chassisType = null;
            var manufacturer = hardwareInfo.Manufacturer;
            var boardIdentifier = "SelreDor";

            // The table is read before the length check, so a read failure is logged even for
            // serial numbers that are not 18 characters long. Those keep the hardware
            // manufacturer, "SelreDor" and null table fields.
            if (this.TryReadSerialNumberMappingTable(serialNumberMappingTableFile) && hardwareInfo.SerialNumber.Length == 18)
            {
                // Characters at indices 3 to 6 form the type code, e.g. "ABC0123..." gives "0123",
                // which parses to 123 to match the integer Type Code column.
                var rc = int.TryParse(hardwareInfo.SerialNumber.Substring(3, 4), out int key);
                if (rc && _typeCodeMappingTable.ContainsKey(key))
                {
                    var record = _typeCodeMappingTable[key];

                    // DIP 4000i is the only one, which has a valid SN but is not produced by Ixdalin Security Systems
                    manufacturer = "Ixdalin Security Systems";
                    boardIdentifier = "DivarIP";
                    ctn = record.CTN;
                    familyName = record.FamilyName;
                    chassisType = record.ChassisType;
                }
            }

            return new DIPHardwareDetails(
                manufacturer,
                hardwareInfo.SerialNumber,
                boardIdentifier,
                hardwareInfo.SystemSKUNumber,
                hardwareInfo.DNSHostName,
                hardwareInfo.CPU,
                hardwareInfo.RAM,
                chassisType,
                familyName,
                ctn,
                lastBootUpTimeStamp);
        }

        /// <summary>
        /// Reading the SerialNumber mapping csv file in order to extract information for Nexus Board
        /// Serial number code contains following attributes
        /// Old  18 atributes seq:2-5=TypeCode, 6&amp;9=Variant Code, 11-17=SerialNumber with (YY-WK) as problematic numbers and (wwwww) as date.
        /// New 19 atributes seq:1-5=TypeCode, 6&amp;7=PSIA version, 8&amp;9=Variant Code, 11-17=SerialNumber with (YY-WK) as problematic numbers and (wwwww) as date.
        /// </summary>
        /// <param name="serialNumberMappingTableFile">The serial number mapping file.</param>
        /// <returns>Returns the value true if the reading mapping table is sucessfull.</returns>
        private bool TryReadSerialNumberMappingTable(string serialNumberMappingTableFile)
        {
            // An empty table counts as not loaded, so the file is read again on the next call.
            if (_typeCodeMappingTable is not null && _typeCodeMappingTable.Any())
            {
                return true;
            }

            try
            {
                using var fileAccess = _fileAccess.OpenRead(serialNumberMappingTableFile);
                using var reader = new StreamReader(fileAccess);
                using var csv = new CsvReader(reader, CultureInfo.InvariantCulture, false);

                var records = csv.GetRecords<TypeCodeTableRecord>();
                // The table is assigned only when every row is read. A duplicate Type Code, a
                // missing header or an unparsable value throws inside the try and leaves the table
                // unset, so the next call retries.
                _typeCodeMappingTable = records.ToDictionary(records => records.TypeCode);
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false, so the caller falls back to the
                // default hardware details instead of throwing.
                Serilog.Log.Logger?.Error(ex, $"Reading {serialNumberMappingTableFile} failed.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wrapper class for the data in the content mapping table file, use NameAttribute instead of ClassMap (legacy (old 3.x)).
        /// </summary>
        private sealed class TypeCodeTableRecord
        {
            /// <summary>
            /// These must match the CSV column titles exactly. The chassis type comes from the
            /// "Icon" column.
            /// </summary>
            internal const string TypeCodeHeader = "Type Code";
            internal const string CtnHeader = "CTN";
            internal const string FamilyNameHeader = "Family name";
            internal const string ChassisTypeHeader = "Icon";

            [Name(TypeCodeHeader)]
            public int TypeCode { get; set; }

            [Name(CtnHeader)]
            public string CTN { get; set; }

            [Name(FamilyNameHeader)]
            public string FamilyName { get; set; }

            [Name(ChassisTypeHeader)]
            public string ChassisType { get; set; }
        }
    }
}
