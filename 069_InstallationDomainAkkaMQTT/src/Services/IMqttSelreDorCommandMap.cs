/*
 * Contract for turning a digital-twin operation result into a SelreDorCommand, reporting failure
 * as an error Result.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;
using SharedDomain.Messages.Commands;

namespace InstallationDomain.Akka.MQTT.Services;

public interface IMqttSelreDorCommandMap
{
    Result<SelreDorCommand, Exception> MapMqttToCommand(ISoftwareUpdatableOperationResult digitalTwinInfo);
}
