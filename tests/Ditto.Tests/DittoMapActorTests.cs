/*
 * Builds an actor system named Ditto whose DI resolver draws from one scope holding the Ditto
 * feature services, and creates DittoMapActor as DigitalTwinInfo. The tests ask the actor to turn
 * device facts into twin command payloads, or to parse inbound command JSON into operation info.
 * Requests go through a blocking Ask bounded by Timeout. Replies carry a Response whose Ok value
 * holds either a Payload of JSON text, which the tests parse with JObject, or parsed fields. The
 * last test sends two requests from different probes and checks that each probe gets only its own
 * reply.
 */
using System.Text;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.DependencyInjection;
using Akka.TestKit.Xunit2;
using Ixdalin.Ditto.Akka;
using Ixdalin.Ditto.Akka.Actors;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Commands;
using Ixdalin.Ditto.Akka.Messages.Events;
using Ixdalin.Ditto.Akka.Services;
using Ixdalin.Ditto.Akka.Services.Contract;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Ditto.Tests;

/// <summary>
/// DittoMapActor as the Installation Commander makes it: the services registered as in its
/// BelraRoConfiguration, the actor made through the DI resolver under /user/DigitalTwinInfo.
/// </summary>
public class DittoMapActorTests : TestKit
{
    /// <summary>
    /// Bounds every Ask and ExpectMsg; a reply slower than ten seconds fails the test.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// The setup goes to the base constructor so that DependencyResolver.For(Sys) can find the
    /// service provider when the actor is created.
    /// </summary>
    public DittoMapActorTests() : base(Setup(), "Ditto")
    {
        DigitalTwinInfo = Sys.ActorOf(DependencyResolver.For(Sys).Props<DittoMapActor>(), "DigitalTwinInfo");
    }

    private IActorRef DigitalTwinInfo { get; }

    private static ActorSystemSetup Setup()
    {
        var services = new ServiceCollection();
        services.AddScoped(typeof(IDittoService), typeof(DittoService));
        services.AddScoped(typeof(IHardwareDrivesFeatureService), typeof(HardwareDrivesFeatureService));
        services.AddScoped(typeof(ITypePlateFeatureService), typeof(TypePlateFeatureService));
        services.AddScoped(typeof(INetworkInterfacesFeatureService), typeof(NetworkInterfacesFeatureService));
        services.AddScoped(typeof(ISoftwareUpdatableFeatureService), typeof(SoftwareUpdatableFeatureService));
        services.AddScoped(typeof(IDeviceHealthFeatureService), typeof(DeviceHealthFeatureService));
        services.AddScoped(typeof(IDittoActorFactory), typeof(DittoActorFactory));
        // The scope is never disposed, so scoped services live as long as the actor system.
        var scope = services.BuildServiceProvider().CreateScope();

        // Adding DependencyResolverSetup to the bootstrap setup is what lets the resolver build
        // the actor with its constructor arguments.
        return BootstrapSetup.Create().And(DependencyResolverSetup.Create(scope.ServiceProvider));
    }

    /// <summary>
    /// Blocks the test thread until the reply arrives or Timeout passes; a reply of a different
    /// type makes the Ask throw.
    /// </summary>
    private T Ask<T>(object request) => DigitalTwinInfo.Ask<T>(request, Timeout).GetAwaiter().GetResult();

    [Fact]
    public void A_type_plate_request_is_answered_with_a_modify_payload_for_the_TypePlate_feature()
    {
        // HardwareDetails takes ten strings. The asserts read back Maker as manufacturer, SN-1 as
        // serialNumber, Model-7 as typePlateType, host-1 as hostName and 16 GB as ram, which fixes
        // those argument positions.
        var hardware = new HardwareDetails("Maker", "SN-1", "Model-7", "SKU-9", "host-1", "cpu-x", "16 GB",
                                           "Desktop", "Family", "CTN-3");
        // The thing id joins namespace and name with a colon; the payload topic turns that colon
        // into a slash.
        var request = new MapTypePlateFeature("org.example:device-1", hardware, DittoCommand.MODIFY);

        var mapped = Ask<MappedTypePlateFeature>(request);

        Assert.Equal(request.RequestorId, mapped.RequestorId);
        Assert.True(mapped.Response.IsOk);
        var payload = JObject.Parse(mapped.Response.Ok.Payload);
        // Worked example: org.example:device-1 with MODIFY gives
        // org.example/device-1/things/twin/commands/modify.
        Assert.Equal("org.example/device-1/things/twin/commands/modify", (string)payload["topic"]);
        Assert.Equal("/features/TypePlate", (string)payload["path"]);
        // definition is an array; its first entry names the feature definition with its version.
        Assert.Equal("com.ixdalin.io:TypePlate:1.0.0", (string)payload["value"]["definition"][0]);
        // The device facts sit under value.properties.status.typePlate, with host name and RAM
        // nested one level deeper in details.
        var typePlate = payload["value"]["properties"]["status"]["typePlate"];
        Assert.Equal("Maker", (string)typePlate["manufacturer"]);
        Assert.Equal("SN-1", (string)typePlate["serialNumber"]);
        Assert.Equal("Model-7", (string)typePlate["typePlateType"]);
        Assert.Equal("host-1", (string)typePlate["details"]["hostName"]);
        Assert.Equal("16 GB", (string)typePlate["details"]["ram"]);
    }

    [Fact]
    public void An_install_command_from_the_cloud_is_parsed_into_its_operation()
    {
        // Shaped like an inbound live message. path names the operation, and value holds the
        // correlation id, the timeout and a list of software modules with their download
        // artifacts.
        var command = new JObject
        {
            ["topic"] = "org.example/device-1/things/live/messages/install",
            ["headers"] = new JObject { ["content-type"] = "application/json" },
            ["path"] = "/features/SoftwareUpdatable/inbox/messages/install",
            ["value"] = new JObject
            {
                ["correlationId"] = "corr-42",
                ["timeout"] = "00:10:00",
                ["softwareModules"] = new JArray(new JObject
                {
                    ["softwareModule"] = new JObject { ["name"] = "SelreDor", ["version"] = "2.15.1" },
                    ["artifacts"] = new JArray(new JObject
                    {
                        ["filename"] = "selredor.zip",
                        ["download"] = new JObject
                        {
                            ["HTTPS"] = new JObject { ["url"] = "https://127.0.0.1/artifacts/selredor.zip" }
                        }
                    })
                })
            }
        };

        // The command reaches the actor as the UTF-8 bytes of the serialized JSON.
        var mapped = Ask<MappedSoftwareUpdatableOperationInfo>(
            new MapSoftwareUpdatableOperationInfo(Encoding.UTF8.GetBytes(command.ToString())));

        Assert.True(mapped.Response.IsOk);
        var operation = mapped.Response.Ok;
        Assert.Equal("/features/SoftwareUpdatable/inbox/messages/install", operation.Path);
        // The name and version come from the module, and the URL from the artifact's HTTPS
        // download entry.
        Assert.Equal("corr-42", operation.CorrelactionId);
        Assert.Equal("SelreDor", operation.Name);
        Assert.Equal("2.15.1", operation.Version);
        Assert.Equal("00:10:00", operation.Timeout);
        Assert.Equal("https://127.0.0.1/artifacts/selredor.zip", operation.Url);
    }

    [Fact]
    public void An_install_command_with_two_software_modules_is_parsed_with_the_first_module()
    {
        // No topic, headers, timeout or artifacts are given. Parsing is still expected to succeed,
        // and only the first module's name and version are taken.
        var command = new JObject
        {
            ["path"] = "/features/SoftwareUpdatable/inbox/messages/install",
            ["value"] = new JObject
            {
                ["correlationId"] = "corr-43",
                ["softwareModules"] = new JArray(
                    new JObject { ["softwareModule"] = new JObject { ["name"] = "SelreDor", ["version"] = "2.15.1" } },
                    new JObject { ["softwareModule"] = new JObject { ["name"] = "Gartevo", ["version"] = "1.0.0" } })
            }
        };

        var mapped = Ask<MappedSoftwareUpdatableOperationInfo>(
            new MapSoftwareUpdatableOperationInfo(Encoding.UTF8.GetBytes(command.ToString())));

        Assert.True(mapped.Response.IsOk);
        Assert.Equal("corr-43", mapped.Response.Ok.CorrelactionId);
        Assert.Equal("SelreDor", mapped.Response.Ok.Name);
        Assert.Equal("2.15.1", mapped.Response.Ok.Version);
    }

    [Fact]
    public void Content_that_is_no_json_object_gives_an_operation_with_no_values()
    {
        // Text that is not JSON still yields an Ok response, so IsOk alone does not show the
        // content was parsed; the null fields do.
        var mapped = Ask<MappedSoftwareUpdatableOperationInfo>(
            new MapSoftwareUpdatableOperationInfo(Encoding.UTF8.GetBytes("not json")));

        Assert.True(mapped.Response.IsOk);
        Assert.Null(mapped.Response.Ok.Path);
        Assert.Null(mapped.Response.Ok.CorrelactionId);
    }

    [Fact]
    public void A_provider_state_is_written_to_the_state_path_of_that_provider()
    {
        // The provider name becomes part of the feature id after a colon, and the state is written
        // as a bare string value at that feature's status state path.
        var request = new MapDeviceHealthStateProperty("org.example:device-1",
                                                       new ProviderStateDetails("SuperDoctor", "OK"),
                                                       DittoCommand.MODIFY);

        var mapped = Ask<MappedDeviceHealthStateProperty>(request);

        var payload = JObject.Parse(mapped.Response.Ok.Payload);
        Assert.Equal("/features/DeviceHealth:SuperDoctor/properties/status/state", (string)payload["path"]);
        Assert.Equal("OK", (string)payload["value"]);
    }

    [Fact]
    public void Concurrent_requests_are_each_answered_to_their_own_requester()
    {
        // Two probes act as senders, so the reply to each Tell goes to its own probe rather than
        // to the test actor.
        var first = CreateTestProbe();
        var second = CreateTestProbe();
        // One drive entry is enough, since only the payload path is checked.
        var drives = new HardwareDrivesDetails(new Dictionary<string, Ixdalin.Ditto.Akka.DTO.Interface.IHardwareDriveDetails>
        {
            ["C"] = new HardwareDriveDetails("C:", 512, "System")
        });

        // Both requests are sent before any reply is awaited, so the second waits in the actor's
        // mailbox while the first is handled.
        DigitalTwinInfo.Tell(new MapHardwareDrivesFeature("org.example:device-1", drives, DittoCommand.MODIFY), first);
        DigitalTwinInfo.Tell(new MapTypePlateFeature("org.example:device-2",
            new HardwareDetails("M", "S", "T", "K", "h", "c", "r", "d", "f", "n"), DittoCommand.MODIFY), second);

        // Each probe expects only its own reply type, so a reply sent to the wrong requester fails
        // the test.
        var drivesPayload = JObject.Parse(first.ExpectMsg<MappedHardwareDrivesFeature>(Timeout).Response.Ok.Payload);
        var typePlatePayload = JObject.Parse(second.ExpectMsg<MappedTypePlateFeature>(Timeout).Response.Ok.Payload);
        Assert.Equal("/features/HardwareDrives", (string)drivesPayload["path"]);
        Assert.Equal("org.example/device-2/things/twin/commands/modify", (string)typePlatePayload["topic"]);
    }
}
