/*
 * Abstracts host operations: named operation modes, a delayed reboot, and hardware, drive, network
 * and operating-system queries. Each Try method returns a bool and an out value. Most wrap their
 * data in a Result that holds either the data or an Exception, but operating-system info is a
 * plain dictionary.
 */
using Ixdalin.Foundation;

using DIP.Akka.Features.Hardware.DTO;
using DIP.Akka.Features.Hardware.ValueObject;
using DIP.Akka.Features.Operation.DTO;

namespace DIP.Akka.Services.Contract;

public interface IOperationSystemProcessor
{
    string[] Names { get;}

    void SetOperationMode(string name);
    string GetOperationMode();

    void RebootDevice(Guid correlationId, ushort secondsDelay);

    bool TryGetHardwareInfo(Guid correlationId, out Result<DipHardware, Exception> value);
    
    bool TryGetHardwareDrivesInfo(
        Guid correlationId,
        out Result<IDictionary<string, DIPHardwareDriveDetails>, Exception> value);
    
    bool TryGetNetworkInterfacesInfo(
        Guid correlationId,
        out Result<IDictionary<string, DIPNetworkInterfaceDetails>, Exception> value);

    bool TryGetOperationSystemInfo(
        Guid correlationId,
        out IDictionary<string, DIPOperationSystemDetails> value);
}
