/*
 * Wires the mapper's Ready behaviour. Register, provisioning, status and remote-info commands each
 * go to their own handler, and each matching result event has a handler too. Plain HTTP requests
 * and request sequences are only republished on the actor system's event stream, while their
 * executed results arrive back here as ordinary messages with dedicated handlers.
 */
using Akka.Actor;
using Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Events;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Events;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;

namespace CloudConnector.Akka.Http.Actors
{
    public partial class CloudConnectorHTTPMapper
    {
        /// <summary>
        /// Commands start workers, worker results are published, and the HTTP requests the workers
        /// hand back go to the event stream, whose HTTP actor answers there.
        /// </summary>
        private void Ready()
        {
            // Handlers come in command and result pairs, one Receive per message type.
            Receive<CreateDeviceCertificate>(HandleCreateDeviceCertificate);
            Receive<DeviceCertificateCreated>(HandleDeviceCertificateCreated);
            Receive<ProvisionDevice>(HandleProvisionDevice);
            Receive<DeviceProvisioned>(HandleDeviceProvisioned);
            Receive<UnregisterDevice>(HandleUnregisterDevice);
            Receive<DeviceUnregistered>(HandleDeviceUnregistered);
            Receive<FetchRegistrationStatus>(HandleFetchRegistrationStatus);
            Receive<RegistrationStatusUpdated>(HandleRegistrationStatusUpdated);
            Receive<FetchConnectionStatus>(HandleFetchConnectionStatus);
            Receive<ConnectionStatusUpdated>(HandleConnectionStatusUpdated);
            Receive<MapRemoteInfo>(HandleMapRemoteInfo);
            Receive<RemoteInfoMapped>(HandleRemoteInfoMapped);

            // Publishing reaches whichever actors subscribed to this message type on the system
            // event stream, so the mapper holds no reference to the HTTP actor.
            Receive<HttpRequest>(msg => Context.System.EventStream.Publish(msg));
            Receive<HttpRequestSequence>(msg => Context.System.EventStream.Publish(msg));
            // Execution results are delivered to this actor directly, so they are received here
            // rather than through the stream.
            Receive<HttpRequestExecuted>(HandleHttpRequestExecuted);
            Receive<HttpRequestSequenceExecuted>(HandleHttpRequestSequenceExecuted);
        }
    }
}
