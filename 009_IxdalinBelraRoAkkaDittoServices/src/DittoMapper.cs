using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Akka.Util.Internal;
using Ixdalin.BelraRo.Akka.Features.Health.DTOs;
using Ixdalin.BelraRo.Akka.Features.Software.DTOs;
using Ixdalin.BelraRo.Akka.Features.Software;
using Ixdalin.BelraRo.Akka.Services.Contracts;
using Ixdalin.Ditto.Akka;
using Ixdalin.Ditto.Akka.Actors;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Events;
using Ixdalin.Ditto.Akka.Features.GatewayService.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.GatewayService.Messages.Events;
using Ixdalin.Ditto.Akka.Features.HardwareDrives.DTOs;
using Ixdalin.Ditto.Akka.Features.HardwareDrives.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.HardwareDrives.Messages.Events;
using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.DTOs;
using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Messages.Events;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.DTOs;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Messages.Events;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Events;
using Ixdalin.Ditto.Akka.Features.Thing.DTOs;
using Ixdalin.Ditto.Akka.Features.Thing.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.Thing.Messages.Events;
using Ixdalin.Ditto.Akka.Features.TypePlate.DTOs;
using Ixdalin.Ditto.Akka.Features.TypePlate.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.TypePlate.Messages.Events;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;
using Ixdalin.Foundation;
using System.Linq;
using Ixdalin.BelraRo.Akka.Features.Hardware.DTO;
using Ixdalin.BelraRo.Akka.Features.Hardware;

namespace Ixdalin.BelraRo.Akka.Ditto.Services
{
    /// <summary>
    /// Implements a object to map to a Digital Twin.
    /// </summary>
    public class DittoMapper : IDigitalTwinMapper
    {
        /// <summary>
        /// Shared by every Ask in this class. A reply slower than 3 seconds makes the Ask fail with
        /// AskTimeoutException, and each method turns that into a false result. To callers, a slow
        /// actor looks the same as a mapping error.
        /// </summary>
        private readonly static TimeSpan _timeoutAsk = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Only ICanTell is needed, because Ask is available on it.
        /// </summary>
        private readonly ICanTell _infoDigitalTwinActor;

        public DittoMapper(IRequiredActor<DittoProvider> infoDigitalTwinActor)
        {
            // The actor reference is resolved once, at construction, from the Akka.Hosting
            // registry. Every mapping call then goes to that same actor.
            _infoDigitalTwinActor = infoDigitalTwinActor.ActorRef;
        }

        #region Public Methods

        /// <summary>
        /// Attempts to Map complete HealthProvider structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="provider">The Provider Name.</param>
        /// <param name="state">The Provider State.</param>
        /// <param name="ping">A timestamp in UTC Date/Time that identifies the last time of a ping for the given provider.</param>
        /// <param name="updateInterval">Provider sample time in milliseconds.</param>
        /// <param name="activeSensors">Dictionary- Key(SensorName, Value(DeviceHealthProviderActiveSensors Object)) of Provider of Active Sensors Data.</param>
        /// <param name="availableSensors">Dictionary- Key(SensorName, Value(DeviceHealthProviderAvailableSensors Object)) of Provider Health data of Available Sensors Data.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin</param>
        /// <returns>Boolean informing if able to Map </returns>
        /// <remarks>Payload can be mapped by Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{HealthProviderActiveSensor, HealthProviderAvailableSensor}</remarks>
        public bool TryMapHealthProvider(Guid correlationId, string deviceId, string provider, string state, string ping, int updateInterval, IEnumerable<KeyValuePair<string, HealthProviderActiveSensor>> activeSensors, IEnumerable<KeyValuePair<string, HealthProviderAvailableSensor>> availableSensors, out string mappedValue)
        {
            try
            {
                // Out parameters must be assigned on every path. Setting the empty string here and
                // again in the catch keeps the rule that false comes with an empty payload.
                mappedValue = string.Empty;

                // ToDictionary throws on a duplicate or null key and on a null sequence. Both
                // conversions run before the Ask, so such input fails without anything being sent
                // to the actor.
                var activeSensorList = ConvertToDittoSensorReadingDetailsDTO(activeSensors);
                var availabeSensorList = ConvertToDittoSensorAvailableDetailsDTO(availableSensors);

                // Every mapping in this class sends DittoCommand.MODIFY.
                var commandValue = new MapDeviceHealthFeature(correlationId, deviceId, DittoCommand.MODIFY, provider, state, ping, updateInterval, activeSensorList, availabeSensorList);

                // Blocks the calling thread until the actor replies or the timeout runs out.
                // GetAwaiter().GetResult() rethrows the task's own exception rather than an
                // AggregateException, so an AskTimeoutException reaches the catch below unchanged.
                var dmh = _infoDigitalTwinActor.Ask<MappedDeviceHealthFeature>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (dmh.Outcome.IsError)
                {
                    // Rethrowing the actor's error lets one catch handle mapping errors, timeouts
                    // and conversion failures in the same way.
                    throw dmh.Outcome.Error;
                }

                mappedValue = dmh.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {
                // Every failure ends here with an empty payload and false. The cause is not passed
                // back to the caller.
                mappedValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Attempts to Map DeviceHealthProviderActiveSensors structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="provider">The Provider Name.</param>
        /// <param name="activeSensors">Dictionary- Key(SensorName, Value(DeviceHealthProviderActiveSensors Object)) of Provider Health data of Active Sensor Data.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin</param>
        /// <returns>Boolean informing if able to Map </returns>
        /// <remarks>Payload can be mapped by Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{HealthProviderActiveSensor}</remarks>
        public bool TryMapHealthProviderActiveSensors(Guid correlationId, string deviceId, string provider, IEnumerable<KeyValuePair<string, HealthProviderActiveSensor>> activeSensors, out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                // The conversion runs inside the constructor call, so a duplicate sensor name
                // fails before the Ask.
                var commandValue = new MapDeviceHealthActiveSensorsProperty(correlationId, deviceId, DittoCommand.MODIFY, provider, ConvertToDittoSensorReadingDetailsDTO(activeSensors));
                var dmh = _infoDigitalTwinActor.Ask<MappedDeviceHealthActiveSensorsProperty>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (dmh.Outcome.IsError)
                {
                    throw dmh.Outcome.Error;
                }

                mappedValue = dmh.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {
                mappedValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Attempts to Map DeviceHealthProviderActiveSensor structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="provider">The Provider Name.</param>
        /// <param name="sensor">Provider Health data of an Active Sensor Data.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin</param>
        /// <returns>Boolean informing if able to Map </returns>
        /// <remarks>Payload can be mapped by Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{HealthProviderActiveSensor}</remarks>
        public bool TryMapHealthProviderActiveSensor(Guid correlationId, string deviceId, string provider, HealthProviderActiveSensor sensor, out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                // A null sensor makes the conversion throw; the catch reports that as false.
                var commandValue = new MapDeviceHealthActiveSensorProperty(correlationId, deviceId, DittoCommand.MODIFY, provider, ConvertToDittoActiveSensorProviderDTO(sensor));
                var dmh = _infoDigitalTwinActor.Ask<MappedDeviceHealthActiveSensorProperty>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (dmh.Outcome.IsError)
                {
                    throw dmh.Outcome.Error;
                }

                mappedValue = dmh.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {

                mappedValue = string.Empty;
                return false;
            }
        }
        /// <summary>
        /// Attempts to Map DeviceHealthProviderState structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="provider">The Provider Name.</param>
        /// <param name="state">Provider State.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin</param>
        /// <returns>Boolean informing if able to Map </returns>
        public bool TryMapHealthProviderState(Guid correlationId, string deviceId, string provider, string state, out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                var commandValue = new MapDeviceHealthStateProperty(correlationId, deviceId, DittoCommand.MODIFY, provider, state);
                var dmh = _infoDigitalTwinActor.Ask<MappedDeviceHealthStateProperty>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (dmh.Outcome.IsError)
                {
                    throw dmh.Outcome.Error;
                }

                mappedValue = dmh.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {

                mappedValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Attempts to Map DeviceHealthProviderLastPing structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="provider">The Provider Name.</param>
        /// <param name="ping">The last ping DateTime.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin.</param>
        /// <returns>Boolean informing if able to Map.</returns>
        public bool TryMapHealthProviderPing(Guid correlationId, string deviceId, string provider, string ping, out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                var commandValue = new MapDeviceHealthLastPingProperty(correlationId, deviceId, DittoCommand.MODIFY, provider, ping);
                var dmh = _infoDigitalTwinActor.Ask<MappedDeviceHealthLastPingProperty>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (dmh.Outcome.IsError)
                {
                    throw dmh.Outcome.Error;
                }

                mappedValue = dmh.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {
                mappedValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Attemps to Map HardwareDetails structure to a Digital Twin based on the given parameters
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device </param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="dto">Device Hardware Details</param>
        /// <param name="mappedValue">If able to Map - out payload with all the structure aggregated for the Digital Twin</param>
        /// <returns>Boolean informing if able to Map</returns>
        public bool TryMapHardwareDetails(Guid correlationId, string deviceId, DeviceHardwareDetails dto, out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                var hardwareDetails = ConvertToDittoHardwareDetailsDTO(dto);
                var commandValue = new MapTypePlateFeature(correlationId, deviceId, DittoCommand.MODIFY, hardwareDetails);
                var da = _infoDigitalTwinActor.Ask<MappedTypePlateFeature>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (da.Outcome.IsError)
                {
                    throw da.Outcome.Error;
                }
                mappedValue = da.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {
                mappedValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Attempts to Map complete HardwareDrives structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="drives">Dictionary- Key(drive name, Value(DeviceHardwareDriveDetails Object)) of Device hardware drives.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin.</param>
        /// <returns>Boolean informing if able to Map.</returns>
        /// <remarks>Payload can be mapped by Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{DeviceHardwareDriveDetails}</remarks>
        public bool TryMapHardwareDrivesDetails(Guid correlationId, string deviceId, IEnumerable<KeyValuePair<string, DeviceHardwareDriveDetails>> drives, out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                var hardwareDrives = ConvertToDittoHardwareDrivesDetailsDTO(drives);

                MapHardwareDrivesFeature commandValue = new MapHardwareDrivesFeature(correlationId, deviceId, DittoCommand.MODIFY, hardwareDrives);
                var da = _infoDigitalTwinActor.Ask<MappedHardwareDrivesFeature>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (da.Outcome.IsError)
                {
                    throw da.Outcome.Error;
                }

                mappedValue = da.Outcome.Ok.Payload;
                return true;
            }
            catch
            {
                // The catch without a variable behaves like the other methods: empty payload and
                // false.
                mappedValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Attempts to Map complete NetworkInterfaces structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="netInterfaces">Dictionary- Key(Network interface name, Value(DeviceNetworkInterfaceDetails Object)) of Device Network interfaces.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin.</param>
        /// <returns>Boolean informing if able to Map.</returns>
        /// <remarks>Payload can be mapped by Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{DeviceNetworkInterfaceDetails}</remarks>    
        public bool TryMapNetworkInterfacesDetails(Guid correlationId, string deviceId, IEnumerable<KeyValuePair<string, DeviceNetworkInterfaceDetails>> netInterfaces, out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                var networkInterfaces = ConvertToDittoNetworkInterfacesDetailsDTO(netInterfaces);

                var commandValue = new MapNetworkInterfaceFeature(correlationId, deviceId, DittoCommand.MODIFY, networkInterfaces);
                var da = _infoDigitalTwinActor.Ask<MappedNetworkInterfaceFeature>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (da.Outcome.IsError)
                {
                    throw da.Outcome.Error;
                }
                mappedValue = da.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {
                mappedValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Attempts to Map complete SoftwareLicense structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="licenses">Dictionary- Key(license lockingCode ("-..." for full installation License), Value(PackageLicesne Object)), collection containing software licenses installed in the device.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin.</param>
        /// <returns>Boolean informing if able to Map.</returns>
        /// <remarks>Payload can be mapped by  Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{IEnumerable{SoftwareLicenseDetails}}.</remarks>
        public bool TrySoftwareLicenseDetails(Guid correlationId, string deviceId, IEnumerable<PackageLicenseDetails> licenses, out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                // Select is deferred: each licence is converted only when the sequence is
                // enumerated, wherever the command's contents are read. An error inside the
                // projection therefore need not surface inside this try block. A null licences
                // sequence still throws right away.
                var softwareLicenses = licenses.Select(item =>
                                                  new SoftwareLicenseDetails(item.LockingCode,
                                                      item.ProductFamily,
                                                      item.ProductSubFamily,
                                                      item.Manufacturer,
                                                      item.Model,
                                                      item.Major,
                                                      item.Minor,
                                                      item.Patch,
                                                      item.Build));

                var commandValue = new MapSoftwareLicenseFeature(correlationId, deviceId, DittoCommand.MODIFY, softwareLicenses);
                var da = _infoDigitalTwinActor.Ask<MappedSoftwareLicenseFeature>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (da.Outcome.IsError)
                {
                    throw da.Outcome.Error;
                }
                mappedValue = da.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {
                mappedValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Attempts to Map SoftwareUpdatable first sync structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="deviceOperationStatus">Last action taken on the digital twin device.</param>
        /// <param name="operationSystems">Dictionary- Key(OS Type, OperationSystemDetails Object)) of Operation Systems installed on the device.</param>
        /// <param name="softwarePackages">Dictionary- Key(Package Name, PackageInfo Object)) of Software Packages installed on the device.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin</param>
        /// <returns>Boolean informing if able to Map </returns>
        /// <remarks>Payload can be mapped by Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{IEnumerable{KeyValuePair{string, InstalledSoftwarePackage}}, IEnumerable{KeyValuePair{string, InstalledSoftwarePackage}}}</remarks>
        public bool TryMapFullSoftwareDetails(Guid correlationId, string deviceId, string deviceOperationStatus, 
            IEnumerable<KeyValuePair<string, OperationSystemDetails>> operationSystems, 
            IEnumerable<KeyValuePair<string, PackageDetails>> softwarePackages, 
            out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                // Keys come straight from the input. A duplicate package name makes ToDictionary
                // throw ArgumentException, and the method returns false.
                Dictionary<string, SoftwareDetails> softwareInstalled = softwarePackages.ToDictionary(kvp => kvp.Key, kvp => ConvertToDittoSoftwareModuleDTO(kvp.Value));

                // The OperationSystemDetails overload of the converter is chosen here, so
                // operating systems share the SoftwareDetails shape with packages.
                Dictionary<string, SoftwareDetails> osInstalled = operationSystems.ToDictionary(kvp => kvp.Key, kvp => ConvertToDittoSoftwareModuleDTO(kvp.Value));

                var commandValue = new MapSoftwareUpdatableFeature(correlationId, deviceId, DittoCommand.MODIFY, deviceOperationStatus, softwareInstalled, osInstalled);
                var da = _infoDigitalTwinActor.Ask<MappedSoftwareUpdatableFeature>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (da.Outcome.IsError)
                {
                    throw da.Outcome.Error;
                }

                mappedValue = da.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {
                mappedValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Attempts to Map SoftwareDetails structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="softwarePackages">Dictionary- Key(Package Name, PackageInfo Object)) of Software Packages installed on the device.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin.</param>
        /// <returns>Boolean informing if able to Map.</returns>
        /// <remarks>Payload can be mapped by Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{IEnumerable{KeyValuePair{string, InstalledSoftwarePackage}}}</remarks>
        public bool TryMapSoftwareDetails(Guid correlationId, string deviceId, IEnumerable<KeyValuePair<string, PackageDetails>> softwarePackages, out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                Dictionary<string, SoftwareDetails> softwareInstalled = softwarePackages.ToDictionary(kvp => kvp.Key, kvp => ConvertToDittoSoftwareModuleDTO(kvp.Value));

                var commandValue = new MapSoftwareUpdatableInstalledDependenciesProperty(correlationId, deviceId, DittoCommand.MODIFY, softwareInstalled);
                var da = _infoDigitalTwinActor.Ask<MappedSoftwareUpdatableInstalledDependenciesProperty>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (da.Outcome.IsError)
                {
                    throw da.Outcome.Error;
                }

                mappedValue = da.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {
                mappedValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Attempts to Map software latest operational statuses to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="operationCorrelationId">The operation's correlation ID received in the operation request.</param>
        /// <param name="status">Final result of the operation.</param>
        /// <param name="senderMessage">Any message that is relevant to the operation result.</param>
        /// <param name="statusCode">Final operation result code that follows HTTP Status Codes.</param>
        /// <param name="softwareName">Name of the software that was requested to be handled.</param>
        /// <param name="softwareVersion">Version of the software that was requested to be handled.</param>
        /// <param name="progress">Percentage progress of the operation.</param>
        /// <param name="mappedValues">IF Able to Map - out payloads with all the structure aggregated for the Digital Twin regarding Software Operation States</param>
        /// <returns>Boolean informing if able to Map.</returns>
        /// <remarks>Payload can be mapped by Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{SoftwareUpdatableCommandOperationArgs}</remarks>
        public bool TryMapSoftwareOperationStatus(Guid correlationId, string deviceId, string operationCorrelationId, BelraRoperationStatus status, string? senderMessage, BelraRoStatusCode statusCode, string softwareName, string softwareVersion, int progress, out IEnumerable<string> mappedValues)
        {
            try
            {
                // Payloads collect here and are handed out only after every Ask succeeded. Callers
                // get either all payloads or none.
                IList<string> mappedOperations = new List<string>();

                mappedValues = Enumerable.Empty<string>().ToList();


                // The operation status and the status code travel as their Name strings, not as
                // the objects.
                var operationDetails = new OperationDetails(operationCorrelationId, status.Name, senderMessage, softwareName,  softwareVersion, statusCode.Name, progress);

                //First Map the latest Operation
                var commandValue = new MapSoftwareUpdatableLastOperationProperty(correlationId, deviceId, DittoCommand.MODIFY, operationDetails);

                // The last operation is always recorded. This Ask must succeed before the
                // failed-operation entry is attempted.
                MappedSoftwareUpdatableLastOperationProperty dmh = _infoDigitalTwinActor.Ask<MappedSoftwareUpdatableLastOperationProperty>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (dmh.Outcome.IsError)
                {
                    throw dmh.Outcome.Error;
                }
                mappedOperations.Add(dmh.Outcome.Ok.Payload);

                //Second Optionally Map the latest Failed
                if (!status.Success)
                {
                    var lastFailedOperationCommand = new MapSoftwareUpdatableLastFailedOperationProperty(correlationId, deviceId, DittoCommand.MODIFY, operationDetails);

                    MappedSoftwareUpdatableLastFailedOperationProperty dmlh = _infoDigitalTwinActor.Ask<MappedSoftwareUpdatableLastFailedOperationProperty>(lastFailedOperationCommand, _timeoutAsk).GetAwaiter().GetResult();
                    if (dmlh.Outcome.IsError)
                    {
                        throw dmh.Outcome.Error;
                    }
                    mappedOperations.Add(dmlh.Outcome.Ok.Payload);
                }
                // Copies into a new collection, so the caller does not hold the working list.
                mappedValues = [.. mappedOperations];
                return true;
            }
            catch (Exception ex)
            {
                // A later failure discards any payload already produced and returns an empty list.
                mappedValues = Enumerable.Empty<string>().ToList();
                return false;
            }
        }

        /// <summary>
        /// Attempts to Map install operation command.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="content">Raw content of the event</param>
        /// <param name="value">It True - out event with all the structure aggregated for the Digital Twin</param>
        /// <param name="exception">It Has Error </param>
        /// <returns>Boolean informing if able to Map.</returns>
        /// <remarks>Payload can be mapped by Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{InstallOperationEvent}</remarks>
        public bool TryMapInstallOperation(Guid correlationId, byte[] content, out InstallOperationDetails? value, out Exception? exception)
        {
            try
            {
                value = null;
                exception = null;

                // The actor parses the raw bytes; only its structured result is checked here.
                var rawCommand = new MapSoftwareUpdatableOperation(correlationId, content);
                MappedSoftwareUpdatableOperation dmh = _infoDigitalTwinActor.Ask<MappedSoftwareUpdatableOperation>(rawCommand, _timeoutAsk).GetAwaiter().GetResult();
                if (dmh.Outcome.IsError)
                {
                    throw dmh.Outcome.Error;
                }

                var commandValue = dmh.Outcome.Ok;

                // First() throws InvalidOperationException when the command has no software
                // modules, no artifacts or no URLs. These lookups run before the path checks, so
                // such a command is reported with that exception rather than with the messages
                // below.
                var module = commandValue.SoftwareModules.First();
                var artifact = module.Artifacts.First();
                var download = artifact.URL.First();

                if (string.IsNullOrWhiteSpace(commandValue.Path))
                {
                    throw new Exception("Command not recognized");
                }
                // Trimming before the split keeps surrounding whitespace out of the parsed
                // operation name.
                var path = commandValue.Path.ToString().Trim();

                // Contains is an ordinal, case-sensitive match, so the feature name must appear
                // exactly as written.
                if (!path.Contains("SoftwareUpdatable"))
                {
                    throw new Exception("Command is not Install Operation");
                }

                // Install commands must carry a correlation ID before the operation name is even
                // parsed.
                if (string.IsNullOrWhiteSpace(commandValue.CorrelationID))
                {
                    throw new Exception("CorrelactionId does not exist.");
                }

                // Takes the text after the first "/messages/" and before any second one, in lower
                // case. For a path ending in "/inbox/messages/install" this gives "install". If
                // the separator is missing, the split returns one element and the index throws
                // IndexOutOfRangeException. The catch then returns false with that exception.
                var operation = path.Split(@"/messages/")[1].ToLower();

                int discard;
                // Enum.TryParse also accepts plain numbers such as "7" and returns them as enum
                // values even when no member has that value. Numeric segments are therefore turned
                // away before parsing.
                if (int.TryParse(operation, out discard))
                {
                    throw new InvalidCastException("Command Type not recognized");
                }

                object? operationValue;
                // This overload matches names case-sensitively against the lowered segment. It
                // also accepts a comma-separated list of names and combines them into one value.
                if (!Enum.TryParse(typeof(OperationType), operation, out operationValue))
                {
                    throw new InvalidCastException("Command Type not recognized");
                }
                // Rejects text that parsed but is not one declared member, such as a combination
                // built from a comma-separated list.
                if (!Enum.IsDefined(typeof(OperationType), operationValue))
                {
                    throw new InvalidCastException("Command Type not recognized");
                }

                // operationValue is a boxed OperationType, and Equals on boxed enums compares type
                // and value. This is a value comparison, not a reference one.
                if (!operationValue.Equals(OperationType.install))
                {
                    throw new Exception("Command is not Install Operation");
                }

                // Only the first module, its first artifact and that artifact's first URL go into
                // the result. Further entries in the command are not read.
                value = new InstallOperationDetails(commandValue.Path, commandValue.CorrelationID, module.ComponentName, module.ComponentVersion, artifact.Filename, download.Value, artifact.FileSHA256, module.Timeout);
                return true;
            }
            catch (Exception ex)
            {
                value = null;
                // The exception is handed back rather than thrown, so the caller gets false and
                // still learns why the command was rejected.
                exception = ex; return false;
            }
        }

        /// <summary>
        /// Attempts to Map reboot operation command.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="content">Raw content of the event</param>
        /// <param name="value">It True - out event with all the structure aggregated for the Digital Twin</param>
        /// <param name="exception">It Has Error </param>
        /// <returns>Boolean informing if able to Map.</returns>
        /// <remarks>Payload can be mapped by Ixdalin.BelraRo.Akka.Ditto.DittoOutboundExtendedMapperOptions{RebootOperationEvent}</remarks>
        public bool TryMapRebootOperation(Guid correlationId, byte[] content, out RebootOperationDetails? value, out Exception? exception)
        {
            try
            {
                value = null;
                exception = null;

                var rawCommand = new MapRebootOperation(correlationId, content);
                MappedRebootOperation dmh = _infoDigitalTwinActor.Ask<MappedRebootOperation>(rawCommand, _timeoutAsk).GetAwaiter().GetResult();
                if (dmh.Outcome.IsError)
                {
                    throw dmh.Outcome.Error;
                }
                var commandValue = dmh.Outcome.Ok;

                if (string.IsNullOrWhiteSpace(commandValue.Path))
                {
                    throw new Exception("Command not recognized");
                }

                // Any path whose segment after "/messages/" parses as Reboot is accepted. Unlike
                // the install path, there is no "SoftwareUpdatable" check and no correlation ID
                // check.
                var operation = commandValue.Path.ToString().Trim().Split(@"/messages/")[1].ToLower();
                int discard;
                if (int.TryParse(operation, out discard))
                {
                    throw new InvalidCastException("Command Type not recognized");
                }

                object? operationValue;
                if (!Enum.TryParse(typeof(OperationType), operation, out operationValue))
                {
                    throw new InvalidCastException("Command Type not recognized");
                }
                if (!Enum.IsDefined(typeof(OperationType), operationValue))
                {
                    throw new InvalidCastException("Command Type not recognized");
                }

                if (!operationValue.Equals(OperationType.reboot))
                {
                    throw new Exception("Command is not Install Operation");
                }

                // Delays up to and including 60 pass. This check sets no lower bound, so any
                // smaller value is used as the actor returned it.
                if (commandValue.SecondsDelay > 60)
                {
                    throw new Exception("SecondsDelay is Invalid.");
                }

                value = new RebootOperationDetails(commandValue.Path, commandValue.SecondsDelay);
                return true;
            }
            catch (Exception ex)
            {
                value = null;
                exception = ex;
                return false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Convert a Software Package to a Software Details object.
        /// </summary>
        /// <param name="softInfo">Device Software Package.</param>
        /// <returns></returns>
        private static SoftwareDetails ConvertToDittoSoftwareModuleDTO(PackageDetails softInfo)
        {
            // SoftwareDetails is filled by position. Packages put Publisher third and Type fourth
            // and leave the fifth as null. Operating systems put BuildNumber third, leave the
            // fourth as null and put PatchLevel fifth. Keep both overloads in step when that
            // constructor changes.
            return new SoftwareDetails(softInfo.Name, softInfo.Version, softInfo.Publisher, softInfo.Type, null);
        }

        /// <summary>
        /// Convert an Operation System to a Software Details object.
        /// </summary>
        /// <param name="osInfo">Device Operation System.</param>
        /// <returns></returns>
        private static SoftwareDetails ConvertToDittoSoftwareModuleDTO(OperationSystemDetails osInfo)
        {
            return new SoftwareDetails(osInfo.Name, osInfo.Version, osInfo.BuildNumber, null, osInfo.PatchLevel);
        }

        /// <summary>
        /// Convert a HealthProviderActiveSensor to DeviceHealthProviderActiveSensors.
        /// </summary>
        /// <param name="activeSensor">The HealthProviderActiveSensor.</param>
        /// <returns></returns>
        private static Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs.SensorReadingDetails ConvertToDittoActiveSensorProviderDTO(HealthProviderActiveSensor activeSensor)
        {
            // Only name, value and rating are carried into the reading.
            return new Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs.SensorReadingDetails(activeSensor.Name, activeSensor.Value, activeSensor.Rating);
        }

        /// <summary>
        /// Convert a collection of Active Sensors DeviceHealthProviderActiveSensors to DeviceHealthProviderActiveSensors.
        /// </summary>
        /// <param name="activeSensors">Dictionary- Key(SensorName, Value(DeviceHealthProviderActiveSensors Object)), collection containing details related to the Active sensors on devices.</param>
        /// <returns></returns>
        private static IDictionary<string, Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs.SensorReadingDetails> ConvertToDittoSensorReadingDetailsDTO(IEnumerable<KeyValuePair<string, HealthProviderActiveSensor>> activeSensors)
        {
            return activeSensors.ToDictionary(kvp => kvp.Key, kvp => ConvertToDittoActiveSensorProviderDTO(kvp.Value));
        }

        /// <summary>
        /// Convert a HealthProviderAvailableSensor to SensorConfigurationDetails.
        /// </summary>
        /// <param name="availableSensor">The Sensor Available Details.</param>
        /// <returns></returns>
        private static Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs.SensorConfigurationDetails ConvertToDittoAvailableSensorProviderDTO(HealthProviderAvailableSensor availableSensor)
        {
            // Only name, unit, update interval and category are carried into the configuration.
            return new Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs.SensorConfigurationDetails(availableSensor.Name, availableSensor.Unit, availableSensor.UpdateInterval, availableSensor.Category);
        }

        /// <summary>
        /// Convert a collection of Available Sensors HealthProviderAvailableSensor to SensorConfigurationDetails.
        /// </summary>
        /// <param name="availableSensors">Dictionary- Key(SensorName, Value(DeviceHealthProviderAvailableSensors Object)), collection containing details related to the Available sensors on device.</param>
        /// <returns></returns>
        private static IDictionary<string, Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs.SensorConfigurationDetails> ConvertToDittoSensorAvailableDetailsDTO(IEnumerable<KeyValuePair<string, HealthProviderAvailableSensor>> availableSensors)
        {
            return availableSensors.ToDictionary(kvp => kvp.Key, kvp => ConvertToDittoAvailableSensorProviderDTO(kvp.Value));
        }

        /// <summary>
        /// Convert the Device Hardware Details to Hardware Details.
        /// </summary>
        /// <param name="details">Device Hardware Details.</param>
        /// <returns></returns>
        private static Ixdalin.Ditto.Akka.Features.TypePlate.DTOs.HardwareDetails ConvertToDittoHardwareDetailsDTO(DeviceHardwareDetails details)
        {
            // Arguments are positional and must follow the HardwareDetails constructor order. A
            // swap between two fields of the same type would still compile.
            return new Ixdalin.Ditto.Akka.Features.TypePlate.DTOs.HardwareDetails(details.Manufacturer, details.SerialNumber, details.Model, details.SystemSKU, details.HostName, details.Cpu, details.Ram, details.ChassisType, details.FamilyName, details.Ctn, details.SystemBootTime);
        }

        /// <summary>
        /// Convert a Device Hardware Drive to Hardware Drive Details.
        /// </summary>
        /// <param name="details">Device Hardware Drive.</param>
        /// <returns></returns>
        private static Ixdalin.Ditto.Akka.Features.HardwareDrives.DTOs.HardwareDriveDetails ConvertToDittoHardwareDriveDetailsDTO(DeviceHardwareDriveDetails details)
        {
            return new Ixdalin.Ditto.Akka.Features.HardwareDrives.DTOs.HardwareDriveDetails(details.Name, details.SizeInGB, details.VolumeLabel);
        }

        private static IDictionary<string, Ixdalin.Ditto.Akka.Features.HardwareDrives.DTOs.HardwareDriveDetails> ConvertToDittoHardwareDrivesDetailsDTO(IEnumerable<KeyValuePair<string, DeviceHardwareDriveDetails>> drives)
        {
            var hardwareDrives = new Dictionary<string, Ixdalin.Ditto.Akka.Features.HardwareDrives.DTOs.HardwareDriveDetails>();
            // ForEach runs at once over the input. Dictionary.Add throws ArgumentException on a
            // repeated drive name, which matches how ToDictionary behaves in the other converters.
            drives.ForEach(drive => hardwareDrives.Add(drive.Key, ConvertToDittoHardwareDriveDetailsDTO(drive.Value)));
            return hardwareDrives;
        }

        /// <summary>
        /// Convert a Device Network Interface to Network Interface Details.
        /// </summary>
        /// <param name="details">A Device Hardware Network Interface.</param>
        /// <returns></returns>
        private static Ixdalin.Ditto.Akka.Features.NetworkInterfaces.DTOs.NetworkInterfaceDetails ConvertToDittoNetworkInterfaceDetailsDTO(DeviceNetworkInterfaceDetails details)
        {
            return new Ixdalin.Ditto.Akka.Features.NetworkInterfaces.DTOs.NetworkInterfaceDetails(details.Name, details.IPv6, details.IPv4, details.MAC, details.Description);
        }

        /// <summary>
        /// Convert a collection of Network Interfaces to Dictionary with Network Interfaces Dictionary.
        /// </summary>
        /// <param name="netInterfaces">Dictionary- Key(Network interface name, Value(DeviceNetworkInterfaceDetails Object)), collection containing details related to the Network Interfaces on devices.</param>
        /// <returns></returns>
        private static IDictionary<string, Ixdalin.Ditto.Akka.Features.NetworkInterfaces.DTOs.NetworkInterfaceDetails> ConvertToDittoNetworkInterfacesDetailsDTO(IEnumerable<KeyValuePair<string, DeviceNetworkInterfaceDetails>> netInterfaces)
        {
            var networkInterfaces = new Dictionary<string, Ixdalin.Ditto.Akka.Features.NetworkInterfaces.DTOs.NetworkInterfaceDetails>();
            // Same duplicate-key rule as for drives: a repeated interface name throws, and the
            // calling method returns false.
            netInterfaces.ForEach(netInterface => networkInterfaces.Add(netInterface.Key, ConvertToDittoNetworkInterfaceDetailsDTO(netInterface.Value)));
            return networkInterfaces;
        }

        /// <summary>
        /// Attempts to Map complete GatewayService structure to a Digital Twin based on the given parameters.
        /// </summary>
        /// <param name="correlationId">A unique CorrelationID to follow the flow of information from the device.</param>
        /// <param name="deviceId">The Device Identifier.</param>
        /// <param name="provider">The GatewayService provider name.</param>
        /// <param name="values">Dictionary- Key(key name, Value(Value)) GatewayService data.</param>
        /// <param name="mappedValue">IF Able to Map - out payload with all the structure aggregated for the Digital Twin.</param>
        /// <returns>Boolean informing if able to Map.</returns>
        public bool TryMapGatewayService(Guid correlationId, string deviceId, string provider, IEnumerable<KeyValuePair<string, string>> values, out string mappedValue)
        {
            try
            {
                mappedValue = string.Empty;

                // The key/value pairs are passed on as given, with no conversion or duplicate
                // check here.
                var commandValue = new MapGatewayServiceFeature(correlationId, deviceId, DittoCommand.MODIFY, provider, values);

                var dmh = _infoDigitalTwinActor.Ask<MappedGatewayServiceFeature>(commandValue, _timeoutAsk).GetAwaiter().GetResult();
                if (dmh.Outcome.IsError)
                {
                    throw dmh.Outcome.Error;
                }

                mappedValue = dmh.Outcome.Ok.Payload;
                return true;
            }
            catch (Exception ex)
            {
                mappedValue = string.Empty;
                return false;
            }
        }


        #endregion

    }
}
