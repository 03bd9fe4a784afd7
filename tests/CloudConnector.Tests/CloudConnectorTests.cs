/*
 * Runs a whole device registration against the shared UI host. An inbox is subscribed to the cloud
 * connector notification topic, and the cloud provider service is called. The test then waits for
 * notifications with given statuses, in the order the calls produce them. The remote id and the
 * removed certificate are checked against the connector's own HTTP endpoints.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Ixdalin.CloudConnector.Akka.Features.Connection;
using Ixdalin.CloudConnector.Akka.Features.Register;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.ValueObject;
using Ixdalin.CloudConnector.Akka.Messages.Events;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Domain.Contract;

namespace CloudConnector.Tests;

/// <summary>
/// Classes in the UiHost collection share one host and do not run in parallel, so registration
/// state left by one test is seen by the next.
/// </summary>
[Collection(nameof(UiHost))]
public class CloudConnectorTests(UiHost host)
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    [Fact]
    public async Task Device_registers_reports_connection_and_remote_id_and_unregisters()
    {
        var notifications = Inbox.Create(host.System);
        notifications.Send(DistributedPubSub.Get(host.System).Mediator,
            new Subscribe(CloudConnectorNotification.TOPIC, notifications.Receiver));
        // Waiting for SubscribeAck makes sure the inbox is subscribed before any notification is
        // published.
        Assert.IsType<SubscribeAck>(notifications.Receive(Wait));

        var provider = host.Services.GetRequiredService<ICloudProvider>();

        provider.GetProvisionStatus();
        Expect(notifications, RegistrationStatus.NOT_REGISTERED);

        // Certificate (created on the connector, which calls the UI back), provisioning, then the
        // connector's provisioning callback makes the manager fetch the connection status.
        provider.RegisterDIP(UiHost.User, UiHost.Password, "c-1001");
        Expect(notifications, ProvisionStatus.SUCCESS);
        Expect(notifications, RegistrationStatus.REGISTERED);
        Expect(notifications, ConnectionStatus.ONLINE);

        using var client = new HttpClient();
        // The connector's provisioning endpoint gives the remoteId that GetRemoteId must report.
        var provisioning = await client.GetFromJsonAsync<JsonObject>(host.ConnectorUrl + "provisioning");
        provider.GetRemoteId();
        var remote = notifications.ReceiveWhere(m => m is CloudConnectorNotification { Data: RemoteData }, Wait);
        Assert.Equal(provisioning!["remoteId"]!.GetValue<string>(), ((RemoteData)((CloudConnectorNotification)remote).Data).RemoteID);

        provider.UnregisterDIP();
        Expect(notifications, UnregisterStatus.SUCCESS);
        provider.GetProvisionStatus();
        Expect(notifications, RegistrationStatus.NOT_REGISTERED);
        // After unregistering, the connector no longer serves a certificate and answers 404.
        Assert.Equal(System.Net.HttpStatusCode.NotFound, (await client.GetAsync(host.ConnectorUrl + "certificate")).StatusCode);
    }

    /// <summary>
    /// Waits up to Wait for a CloudConnectorNotification whose Status equals the given enumeration
    /// value.
    /// </summary>
    private static void Expect(Inbox notifications, Ixdalin.Foundation.Enumeration status) =>
        notifications.ReceiveWhere(m => m is CloudConnectorNotification n && status.Equals(n.Status), Wait);
}
