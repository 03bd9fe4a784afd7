/*
 * Starts a one-node cluster whose DI scope holds the configured DIP and platform services, and
 * creates the platform actor as PlatformInfo with DipActor beside it. The tests reach DipActor
 * only through the distributed pub/sub mediator. Each request is published on a topic named after
 * its message type. The reply is fished from the probe that SubscribedProbe returns for the reply
 * type's name. Device facts are written as files into WindowsHost.Dmi before a request. The
 * operation-mode tests also read the stored mode through Microsoft.Win32.Registry.
 */
using System.IO.Abstractions;
using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Configuration;
using Akka.DependencyInjection;
using DIP.Akka;
using DIP.Akka.Actors;
using DIP.Akka.Messages.Commands;
using DIP.Akka.Messages.Events;
using DIP.Akka.Messages.Queries;
using DIP.Akka.Services;
using DIP.Akka.Services.Contract;
using Ixdalin.WindowsPlatform.Akka;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Services;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.Win32;
using Tests.Shared;

namespace Dip.Tests;

/// <summary>
/// The Commander's DipActor, made as 025's InitializationService makes it (beside "/user/PlatformInfo") from the
/// services 025's DIPConfiguration, WindowsPlatformConfiguration and InstallationDomainConfiguration register, asked
/// on the pub/sub topics. The device's serial number comes from the WMI stand-in's DMI folder, the mapping table is
/// the one that ships with 054, and the operation mode lives in the registry stand-in.
/// </summary>
public sealed class DipActorTests : OneNodeClusterTestKit
{
    /// <summary>
    /// Both actors are made through the DI resolver, so their constructors receive services from
    /// the scope BuildServices returns.
    /// </summary>
    public DipActorTests() : base(BuildServices())
    {
        var diResolver = DependencyResolver.For(Sys);
        Sys.ActorOf(diResolver.Props<WindowsPlatformActor>(), "PlatformInfo");
        Sys.ActorOf(diResolver.Props<DipActor>(), nameof(DipActor));
    }

    private static IServiceProvider BuildServices()
    {
        // Only the mapping-table path is configured; it points at the CSV placed next to the test
        // binaries.
        IConfiguration configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["DIP:SerialNumberMappingTableFile"] = Path.Combine(AppContext.BaseDirectory, "SerialNumberMapping.csv"),
            })
            .Build();

        var services = new ServiceCollection();
        // IFile is the real file system, so the mapping table is read from disk.
        services.AddTransient<IFile>(_ => new FileSystem().File);
        services.Configure<DIPOptions>(configuration.GetSection("DIP"));
        // With this validator registered, DIPOptions are checked by ValidateDIPOptions when the
        // options value is first read.
        services.AddSingleton<IValidateOptions<DIPOptions>, ValidateDIPOptions>();
        services.AddScoped(typeof(IDIPService), typeof(DIPService));
        services.AddScoped(typeof(IOperationModeService), typeof(OperationModeService));
        services.AddScoped(typeof(IWindowsPlatformActorFactory), typeof(WindowsPlatformActorFactory));
        services.AddScoped(typeof(IHardwareInfoService), typeof(WindowsHardwareInfoService));
        services.AddScoped(typeof(INetworkInfoService), typeof(WindowsNetworkInfoService));
        services.AddScoped(typeof(IOperationalSystemService), typeof(WindowsSystemInfoService));
        services.AddScoped(typeof(ISoftwareService), typeof(WindowsSoftwareInfoService));
        // A scope's provider is returned so the scoped services resolve. The scope is never
        // disposed, so its instances live for the whole test class.
        return services.BuildServiceProvider().CreateScope().ServiceProvider;
    }

    /// <summary>The device's SMBIOS facts as the WMI stand-in reads them; a null fact is left out.</summary>
    private static void Device(string? serial, string vendor = "Board Maker", string sku = "SKU-0042")
    {
        // Overwrites the facts of any earlier test. product_serial is deleted first so that a null
        // serial leaves no file rather than the previous test's one.
        File.WriteAllText(Path.Combine(WindowsHost.Dmi, "sys_vendor"), vendor);
        File.WriteAllText(Path.Combine(WindowsHost.Dmi, "product_sku"), sku);
        File.Delete(Path.Combine(WindowsHost.Dmi, "product_serial"));
        if (serial != null) File.WriteAllText(Path.Combine(WindowsHost.Dmi, "product_serial"), serial);
    }

    /// <summary>Publishes once the actor's subscription has reached the mediator.</summary>
    private T Request<T>(string topic, object request, Predicate<T> isReply)
    {
        // The reply probe is obtained before publishing, so the answer cannot arrive before anyone
        // listens for it.
        var replies = SubscribedProbe(typeof(T).Name);
        // Waits until the mediator lists the request topic, which means the actor's subscription
        // has arrived. Publishing earlier could reach no subscriber and the request would be lost.
        AwaitCondition(() => Mediator.Ask<CurrentTopics>(GetTopics.Instance).Result.Topics.Contains(topic), Wait);
        Mediator.Tell(new Publish(topic, request));
        // Other replies of the same type can appear on the topic, so messages are skipped until
        // one matches the request's id or Wait runs out.
        return replies.FishForMessage<T>(isReply, Wait);
    }

    private DIPSystemDetailsMapped SystemDetails()
    {
        var request = new MapDIPSystemDetails();
        return Request<DIPSystemDetailsMapped>(nameof(MapDIPSystemDetails), request, x => x.RequestorId == request.RequestorId);
    }

    private string Persist(string mode)
    {
        var request = new PersistDipOperationMode(mode);
        var reply = Request<DipOperationModePersisted>(nameof(PersistDipOperationMode), request, x => x.RequesterId == request.RequesterId);
        // Returns the Ok value, so the test sees the mode the actor reports as persisted.
        return reply.Info.Ok;
    }

    private string Collect()
    {
        var request = new CollectDipOperationMode();
        var reply = Request<DipOperationModeCollected>(nameof(CollectDipOperationMode), request, x => x.RequesterId == request.RequesterId);
        return reply.Info.Ok;
    }

    /// <summary>
    /// With a matching table row, manufacturer, model, CTN, family and chassis come from the table.
    /// Serial number and SKU come from the DMI files, and the host name from the machine.
    /// </summary>
    [Fact]
    public void A_serial_number_whose_type_code_is_in_the_mapping_table_gives_that_family()
    {
        Device("ABC1234567890ABCDE");

        var reply = SystemDetails();

        Assert.True(reply.Info.IsOk);
        var details = reply.Info.Ok;
        Assert.Equal(("Ixdalin Security Systems", "DivarIP"), (details.Manufacturer, details.Model));
        Assert.Equal(("DIP-1234", "DIP", "Rack"), (details.Ctn, details.FamilyName, details.ChassisType));
        Assert.Equal(("ABC1234567890ABCDE", "SKU-0042", Environment.MachineName), (details.SerialNumber, details.SystemSKU, details.HostName));
    }

    [Fact]
    public void A_serial_number_whose_type_code_is_not_in_the_mapping_table_keeps_the_board_maker()
    {
        // No table row matches this serial. The board maker from sys_vendor is kept, and the
        // fields only the table supplies stay null.
        Device("ABC9876567890ABCDE");

        var details = SystemDetails().Info.Ok;

        Assert.Equal(("Board Maker", "SelreDor"), (details.Manufacturer, details.Model));
        Assert.Equal((null, null, null), (details.Ctn, details.FamilyName, details.ChassisType));
        Assert.Equal("ABC9876567890ABCDE", details.SerialNumber);
    }

    [Fact]
    public void A_device_without_a_serial_number_is_answered_with_an_error()
    {
        // Deletes product_serial, so the actor must answer with an error reply rather than leave
        // the request unanswered.
        Device(null);

        var reply = SystemDetails();

        Assert.True(reply.Info.IsError);
    }

    [Fact]
    public void A_persisted_operation_mode_is_the_one_collected_and_the_one_in_the_registry()
    {
        // Each persist returns the stored mode and a later collect reads it back. The second
        // persist, VRM, replaces the first.
        Assert.Equal("iSCSI", Persist("iSCSI"));
        Assert.Equal("iSCSI", Collect());

        Assert.Equal("VRM", Persist("VRM"));

        Assert.Equal("VRM", Collect());
        // Reads the value straight from the registry, showing the key and value name under which
        // the actor stores the mode.
        Assert.Equal("VRM", Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service", "DIPOperationMode", null));
    }

    [Fact]
    public void An_operation_mode_outside_gartevo_vrm_and_iscsi_is_not_stored()
    {
        // The first persist stores GARTEVO. The test expects the lower-case and unlisted modes
        // that follow to leave it unchanged, so the accepted names are matched with case.
        Persist("GARTEVO");

        Persist("gartevo");
        Persist("Recorder");

        Assert.Equal("GARTEVO", Collect());
    }
}
