using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SelreDor.UI.About.DependencyInjection;
using SelreDor.UI.About.ViewModels;
using SelreDor.UI.Components.Configurations;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Events;
using Tests.Shared;

namespace UIModules.Tests;

/// <summary>
/// The Commander's node (this TestKit's system on SystemManagement@localhost:5373, made as 025 makes it) and the
/// UI's node made as 071's Startup makes it, with the About module registered. A probe on the Commander's pub-sub
/// answers for the DIP part.
/// </summary>
public sealed class AboutTests : CommanderNodeTestKit
{
    private IServiceProvider StartUi() => StartUi((context, services) =>
    {
        services.AddSelreDorUIComponents(context.Configuration);
        services.ConfigureAboutModule(context.Configuration);
    });

    [Fact]
    public void About_shows_the_device_details_the_Commander_maps()
    {
        var dip = SubscribedProbe(Sys, MapSystemHardware.TOPIC);
        var ui = StartUi();

        var viewModel = ui.GetRequiredService<IDivarIPDetailsViewModel>();
        var changed = 0;
        viewModel.PropertyChanged += (_, _) => Interlocked.Increment(ref changed);

        var request = dip.ExpectMsg<MapSystemHardware>(Wait);
        DistributedPubSub.Get(Sys).Mediator.Tell(new Publish(MappedSystemHardware.TOPIC,
            new MappedSystemHardware(request.CorrelationId, new SystemHardwareDetails("Maker", "SN-000123", "Model",
                "DIP71A0001", "DIVAR-IP", "CPU", "16 GB", "all-in-one", "DIVAR IP all-in-one", "DIP-7180-8HD"))));

        AwaitCondition(() => Volatile.Read(ref changed) == 1, Wait);
        Assert.Equal("DIVAR-IP", viewModel.ComputerName);
        Assert.Equal("SN-000123", viewModel.SerialNumber);
        Assert.Equal("DIVAR IP all-in-one", viewModel.FamilyName);
        Assert.Equal("DIP-7180-8HD", viewModel.CommercialTypeNumber);
        Assert.Equal("all-in-one", viewModel.Icon);
    }
}
