/*
 * Builds hardware details from a serial-number mapping file, hardware info and a boot timestamp.
 */
using DIP.Akka.Features.Hardware.DTO;
using DIP.Akka.Features.Hardware.ValueObject;

namespace DIP.Akka.Features.Hardware.Services.Contract;

public interface IDIPHardwareService {
    DIPHardwareDetails MapDIPHardwareDetails(string serialNumberMappingTableFile, DipHardware hardwareInfo, long lastBootUpTimeStamp);
}
