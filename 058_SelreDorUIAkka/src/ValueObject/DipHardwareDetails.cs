namespace SelreDor.UI.Akka.ValueObject
{
    /// <summary>
    /// Record equality compares all five strings by value.
    /// </summary>
    public record DipHardwareDetails
    {
        /// <summary>
        /// Retrieved from WMI Win32_ComputerSystem
        /// </summary>
        public string Hostname { get; init; }

        /// <summary>
        /// Retrieved from /Dip/Info.xml (RonHardwareInfo/SystemserialNo/@Value), available only for RV64 appliances
        /// </summary>
        public string SerialNumber { get; init; }

        /// <summary>
        /// Retrieved from /Dip/Info.xml (RonHardwareInfo/SIinfo/@value[@Identifier='DIBU_HWFAMILY_NAME']/@value)
        /// </summary>
        public string FamilyName { get; init; }

        /// <summary>
        /// Retrieved from /Dip/Info.xml (RonHardwareInfo/SIinfo/@value[@Identifier='DIBU_CTN']/@value)
        /// </summary>
        public string CTN { get; init; }

        /// <summary>
        /// Retrieved from /Dip/Info.xml (RonHardwareInfo/SIinfo/@value[@Identifier='DIBU_CHASSIS']/@value)
        /// </summary>
        public string ChassisType { get; init; }

        /// <summary>
        /// No checks are made; any argument, including null, is stored as given.
        /// </summary>
        public DipHardwareDetails(string Hostname, string SerialNumber, string FamilyName, string CTN, string ChassisType)
        {
            this.Hostname = Hostname;
            this.SerialNumber = SerialNumber;
            this.FamilyName = FamilyName;
            this.CTN = CTN;
            this.ChassisType = ChassisType;
        }

        /// <summary>
        /// Out order matches the constructor, so var (host, serial, family, ctn, chassis) = details
        /// lines up. Keep both in step when adding a field.
        /// </summary>
        public void Deconstruct(out string Hostname, out string SerialNumber, out string FamilyName, out string CTN, out string ChassisType)
        {
            Hostname = this.Hostname;
            SerialNumber = this.SerialNumber;
            FamilyName = this.FamilyName;
            CTN = this.CTN;
            ChassisType = this.ChassisType;
        }
    }
}
