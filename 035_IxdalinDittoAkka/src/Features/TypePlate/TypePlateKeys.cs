/*
 * Field keys and the definition id for the TypePlate feature, from manufacturer and serial number
 * to host details such as CPU, RAM and system boot time. The keys are literal JSON names, so their
 * casing must match the payload.
 */
namespace Ixdalin.Ditto.Akka.Features.TypePlate
{
    internal struct TypePlateKeys
    {
        public const string Definition = "com.ixdalin.io:TypePlate:1.0.0";
        public const string TypePlateKey = "typePlate";
        public const string Manufacturer = "manufacturer";
        public const string SerialNumber = "serialNumber";
        public const string TypePlateType = "typePlateType";
        public const string Details = "details";
        public const string SystemSKU = "systemSKU";
        public const string CTN = "ctn";
        public const string FamilyName = "familyName";
        public const string ChassisType = "chassisType";
        public const string HostName = "hostName";
        public const string CPU = "cpu";
        public const string RAM = "ram";
        public const string SystemBootTime = "systemBootTime";
    }
}
