/*
 * Each test sends a request either from a UI node's SDK actor or straight to the Commander's
 * ServiceBusActor, and plays the answering side by hand. A probe subscribed to the request topic
 * on the Commander's pub-sub catches the outgoing request. The test then publishes the reply on
 * the reply topic through the Commander's mediator, quoting the request's correlation or requester
 * id. The UI node is made per test by StartUi and is Up before it is used. _mediator and _resolver
 * both belong to the Commander's system.
 */
using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.DependencyInjection;
using Akka.Hosting;
using Akka.TestKit;
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Features.OperatingSystem;
using Ixdalin.SelreDor.SDK.Features.Operation.Actors;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using Microsoft.Extensions.DependencyInjection;
using ServiceBus.Akka;
using ServiceBus.Akka.Actors;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Events;
using ServiceBus.Akka.Features.Subscription.Messages.Events;
using ServiceBus.Akka.Messages.Commands;
using ServiceBus.Akka.Messages.Events;
using Ixdalin.SelreDor.SDK.Messages.Commands;
using Ixdalin.SelreDor.SDK.Messages.Events;
using Ixdalin.SelreDor.SDK.DTOs;
using DownloadDetails = ServiceBus.Akka.Features.Subscription.Messages.Events.DownloadDetails;
using SdkInstallationStatus = Ixdalin.SelreDor.SDK.InstallationStatus;
using Tests.Shared;

namespace ServiceBus.Tests;

/// <summary>
/// The Commander's actor system (this TestKit's system, made as 025's InitializationService makes it, on
/// SystemManagement@localhost:5373, the address the SDK names) and, where a test needs it, a UI node made as
/// 071's Startup makes it. A probe on the Commander's pub-sub stands in for the parts that answer the bus
/// (the platform and DIP parts).
/// </summary>
public sealed class ServiceBusTests : CommanderNodeTestKit
{
    /// <summary>
    /// Every reply a test publishes goes through the Commander's mediator, never the UI's.
    /// </summary>
    private readonly IActorRef _mediator;
    /// <summary>
    /// Resolves actors against the Commander's services; the restart test needs it to make a new
    /// ServiceBusActor with the same dependencies.
    /// </summary>
    private readonly DependencyResolver _resolver;

    public ServiceBusTests()
    {
        _mediator = DistributedPubSub.Get(Sys).Mediator;
        _resolver = DependencyResolver.For(Sys);
    }

    /// <summary>
    /// A UI node with no extra modules or actors; the tests only need its actor system and actor
    /// registry.
    /// </summary>
    private (ActorSystem System, IActorRegistry Registry) StartUi()
    {
        var ui = StartUi((_, _) => { });
        return (ui.GetRequiredService<ActorSystem>(), ui.GetRequiredService<IActorRegistry>());
    }

    [Fact]
    public async Task OperatingSystemMapper_of_the_UI_gets_the_operating_system_the_Commander_maps()
    {
        var platform = SubscribedProbe(Sys, MapOperatingSystem.TOPIC);
        var (_, registry) = StartUi();
        var correlationId = Guid.NewGuid();

        // The Ask starts before the probe waits and is awaited only after the reply is published.
        // Awaiting it here would block, since no reply would be published until the timeout.
        var answer = registry.Get<OperatingSystemMapper>()
            .Ask<DeviceOperatingSystemMapped>(new MapDeviceOperatingSystem(correlationId, Wait), Wait);

        var request = platform.ExpectMsg<MapOperatingSystem>(Wait);
        Assert.Equal(correlationId, request.CorrelationId);
        var installed = new DateTime(2024, 5, 1);
        // The reply quotes the correlation id the request carried; the answer is then checked for
        // the id the test first sent.
        _mediator.Tell(new Publish(MappedOperatingSystem.TOPIC, new MappedOperatingSystem(request.CorrelationId,
            Result.Ok<OperatingSystemDetails, Exception>(new OperatingSystemDetails("Windows 10 IoT", "10.0", "19044", "2364", installed)))));

        var mapped = await answer;
        Assert.Equal(correlationId, mapped.CorrelationId);
        Assert.True(mapped.Outcome.IsOk);
        // The Commander's OperatingSystemDetails must reach the UI as the SDK's
        // OperationSystemDetails with all five fields unchanged, the install date included.
        Assert.Equal(new Ixdalin.SelreDor.SDK.Features.OperatingSystem.OperationSystemDetails("Windows 10 IoT", "10.0", "19044", "2364", installed), mapped.Outcome.Ok);
    }

    [Fact]
    public async Task PackagesInstalledMapper_of_the_UI_gets_the_components_the_Commanders_installation_domain_collects()
    {
        // 066's map actor as 025 starts it; a probe plays 051, which collects the installed components.
        Sys.ActorOf(InstallationDomain.Akka.ServiceBus.Actors.ServiceBusInstallationDomainMapActor.CreateProps());
        // The subscription is on the query type's name, made after the map actor exists.
        var domain = SubscribedProbe(Sys, nameof(InstallationDomain.Akka.Messages.Queries.CollectComponentsInstalled));
        var (_, registry) = StartUi();

        var answer = registry.Get<Ixdalin.SelreDor.SDK.Features.Software.Actors.PackagesInstalledMapper>()
            .Ask<Ixdalin.SelreDor.SDK.Features.Software.Messages.Events.MappedPackagesInstalled>(
                new Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands.MapPackagesInstalled(Guid.NewGuid(), Wait), Wait);
        var request = domain.ExpectMsg<InstallationDomain.Akka.Messages.Queries.CollectComponentsInstalled>(Wait);
        // The reply goes back under the request's RequestorId with one component keyed by its
        // name. Assert.Single below checks that exactly one package arrives, with name, version
        // and vendor kept.
        _mediator.Tell(new Publish(nameof(InstallationDomain.Akka.Messages.Queries.ComponentsInstalledCollected),
            new InstallationDomain.Akka.Messages.Queries.ComponentsInstalledCollected(request.RequestorId,
                [KeyValuePair.Create<string, InstallationDomain.Akka.DTO.Interface.IComponentDetails>("gartevo",
                    new InstallationDomain.Akka.DTO.ComponentDetails("gartevo", "2.1.0", "Ixdalin"))])));

        var mapped = await answer;
        Assert.Equal(new Ixdalin.SelreDor.SDK.Features.Software.DTOs.PackageDetails("gartevo", "2.1.0", "Ixdalin"), Assert.Single(mapped.Outcome.Ok));
    }

    [Fact]
    public async Task DeviceOperationManager_of_the_UI_gets_the_operation_mode_and_its_errors_from_the_Commander()
    {
        var dip = SubscribedProbe(Sys, MapSystemOperationMode.TOPIC);
        var (_, registry) = StartUi();
        var manager = registry.Get<DeviceOperationManager>();

        // The same manager is asked twice. In the second round the Commander replies with an
        // exception instead of details, and its message must survive as the error outcome's
        // message.
        var answer = manager.Ask<MappedDeviceOperationMode>(new MapDeviceOperationMode(Guid.NewGuid(), Wait), Wait);
        var request = dip.ExpectMsg<MapSystemOperationMode>(Wait);
        _mediator.Tell(new Publish(MappedSystemOperationMode.TOPIC,
            new MappedSystemOperationMode(request.CorrelationId, new SystemOperationModeDetails("Installing"))));
        var mapped = await answer;
        Assert.Equal(request.CorrelationId, mapped.CorrelationId);
        Assert.Equal("Installing", mapped.Outcome.Ok.OperationMode);

        // An error the Commander maps reaches the UI as the error outcome.
        answer = manager.Ask<MappedDeviceOperationMode>(new MapDeviceOperationMode(Guid.NewGuid(), Wait), Wait);
        request = dip.ExpectMsg<MapSystemOperationMode>(Wait);
        _mediator.Tell(new Publish(MappedSystemOperationMode.TOPIC,
            new MappedSystemOperationMode(request.CorrelationId, new InvalidOperationException("DIP not reachable"))));
        mapped = await answer;
        Assert.True(mapped.Outcome.IsError);
        Assert.Equal("DIP not reachable", mapped.Outcome.Error.Message);
    }

    [Fact]
    public void Subscriber_of_the_UI_receives_the_installation_status_the_Commander_pushes()
    {
        var (ui, _) = StartUi();
        // The listener is on the UI's pub-sub under the SDK's topic, while the test publishes on
        // the Commander's topic. A message arrives only once the UI's subscriber relays it.
        var listener = SubscribedProbe(ui, InstallationStatusChanged.TOPIC);
        var status = new PackageInstallationStatusChanged(Guid.NewGuid(), "package-1", "package", "1.2.0", "Package",
            InstallationOperationStatus.DOWNLOADING, "downloading", "module", "1.2.1", "Module", 40, TimeSpan.FromMinutes(5),
            new DownloadDetails(120, 30, 45));

        // The subscriber signs on by itself once its node is up (it retries every 5 s); until then a push reaches no one.
        InstallationStatusChanged? pushed = null;
        // Each try publishes again and listens for 1 s. The total of twice Wait, 40 s, leaves room
        // for several sign-on retries.
        AwaitCondition(() =>
        {
            _mediator.Tell(new Publish(PackageInstallationStatusChanged.TOPIC, status));
            pushed = listener.ReceiveOne(TimeSpan.FromSeconds(1)) as InstallationStatusChanged;
            return pushed is not null;
        }, Wait + Wait);

        Assert.Equal(status.CorrelationId, pushed!.CorrelationId);
        Assert.Equal("package-1", pushed.InstallationCorrelationId);
        // The Commander's InstallationOperationStatus.DOWNLOADING arrives as the SDK's own status
        // type. Progress 40 and the download details (120, 30, 45) pass through unchanged.
        Assert.Equal(SdkInstallationStatus.DOWNLOADING, pushed.Status);
        Assert.Equal(("package", "1.2.0", "Package"), (pushed.Package.Name, pushed.Package.Version, pushed.Package.DisplayName));
        Assert.Equal("Module", pushed.SubPackage.DisplayName);
        Assert.Equal(new Ixdalin.SelreDor.SDK.Features.Software.Messages.Events.DownloadDetails(120, 30, 45), pushed.DownloadDetails);
        Assert.Equal(40, pushed.Progress);
    }

    [Fact]
    public void ServiceBusActor_takes_a_new_install_of_a_requester_whose_last_install_was_already_up_to_date()
    {
        var platform = SubscribedProbe(Sys, nameof(RequestInstallPackage));
        var requester = CreateTestProbe();
        // This is the actor the base kit started under /user. The lookup blocks on Result because
        // the test is synchronous.
        var serviceBus = Sys.ActorSelection("/user/" + nameof(ServiceBusActor)).ResolveOne(Wait).Result;
        var install = new InstallPackage(Guid.NewGuid(), "install-1", new PackageOperation("gartevo", "2.1.0"), "http://127.0.0.1/metadata.zip");

        serviceBus.Tell(install, requester.Ref);
        var request = platform.ExpectMsg<RequestInstallPackage>(Wait);
        // The platform's FINISHED_ERROR_ALREADYUPDATED must reach the requester as the SDK's
        // FINISH_ERROR_ALREADYUPDATED.
        _mediator.Tell(new Publish(nameof(RequestedInstallPackageStatus), new RequestedInstallPackageStatus(request.CorrelationId,
            request.RequesterId, ClientOperationStatus.FINISHED_ERROR_ALREADYUPDATED, "already up to date")));
        Assert.Equal(SdkInstallationStatus.FINISH_ERROR_ALREADYUPDATED, requester.ExpectMsg<PackageInstallationUpdated>(Wait).Status);

        // The finished install no longer holds the requester id, so the same requester may install again.
        serviceBus.Tell(install with { CorrelationId = "install-2" }, requester.Ref);
        // Were the requester id still held, no second request would reach the platform and this
        // ExpectMsg would time out.
        Assert.Equal("install-2", platform.ExpectMsg<RequestInstallPackage>(Wait).CorrelationId);
    }

    [Fact]
    public void ServiceBusActor_answers_a_requester_it_kept_in_the_registry_across_a_restart()
    {
        var dip = SubscribedProbe(Sys, nameof(CollectSystemOperationMode));
        var requester = CreateTestProbe();
        var serviceBus = Sys.ActorSelection("/user/" + nameof(ServiceBusActor)).ResolveOne(Wait).Result;

        // The requester probe is the sender. The collect request the DIP probe sees carries the
        // RequesterId that the answer has to quote.
        serviceBus.Tell(new CollectOperationMode(Guid.NewGuid()), requester.Ref);
        var request = dip.ExpectMsg<CollectSystemOperationMode>(Wait);

        // A new ServiceBusActor (as after a restart of the service) loads the pending requester from the registry.
        Watch(serviceBus);
        // Watch comes before Stop so that the Terminated message is delivered. ExpectTerminated
        // makes sure the old actor is gone before one with the same name is created.
        Sys.Stop(serviceBus);
        ExpectTerminated(serviceBus, Wait);
        // The guardian frees the name a moment after the watcher hears of the stop.
        AwaitAssert(() => Sys.ActorOf(_resolver.Props<ServiceBusActor>(), nameof(ServiceBusActor)), Wait);

        // The new actor subscribes as it starts; the answer is published until it is there to relay it.
        OperationModeCollected? answer = null;
        AwaitCondition(() =>
        {
            // The answer uses the RequesterId from before the stop, so only a requester that the
            // new actor restored can be reached.
            _mediator.Tell(new Publish(nameof(SystemOperationModeCollected), new SystemOperationModeCollected(request.RequesterId, "Installing")));
            answer = requester.ReceiveOne(TimeSpan.FromSeconds(1)) as OperationModeCollected;
            return answer is not null;
        }, Wait);
        Assert.Equal(request.RequesterId, answer!.RequesterId);
        // Info.Ok holds the collected mode as a plain string.
        Assert.Equal("Installing", answer.Info.Ok);
    }
}
