/*
 * Contract for building DIPSystemDetails from hardware information and a serial-number mapping
 * table file.
 */
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;
using DIP.Akka.DTO;

namespace DIP.Akka.Services.Contract;

public interface IDIPService
{
    DIPSystemDetails CreateDIPSystemInformation(string serialNumberMappingTableFile, IHardwareDetails hardwareInfo);
}
