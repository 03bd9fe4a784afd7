/*
 * Answers three query messages with hardware, drive and network interface data, each reply echoing
 * the query's RequesterId. The two services are injected through the constructor, and the Ready
 * behavior routes each query to a handler that calls a service and tells the result back to
 * Sender. If a handler throws and the actor is restarted, PreRestart passes the exception to
 * ReportException, which sends an error reply of the matching type.
 */
using Akka.Actor;
using Akka.Logger.Serilog;

using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;
using Ixdalin.WindowsPlatform.Akka.Messages.Queries;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;

using System;

namespace Ixdalin.WindowsPlatform.Akka.Actors;

/// <summary>
/// Represent the Windows Platform Actor
/// </summary>
public class WindowsHardwareActor : ReceiveActor
{
    public const string Name = "WindowsHardwareActor";
    private readonly ILogging _log;

    private readonly IHardwareInfoService _hardwareInfoService;

    private readonly INetworkInfoService _networkInfoService;

    public WindowsHardwareActor(
        IHardwareInfoService hardwareInfoService,
        INetworkInfoService networkInfoService)
    {
        _hardwareInfoService = hardwareInfoService.ThrowIfNull(nameof(hardwareInfoService));
        _networkInfoService = networkInfoService.ThrowIfNull(nameof(networkInfoService));
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        // Handlers are registered here in the constructor, so each new instance, including one
        // created on restart, starts in Ready.
        Become(Ready);
    }

    /// <summary>
    /// Base Unhandled is not called, so unknown messages are only logged at Debug level.
    /// </summary>
    protected override void Unhandled(object message) => _log.Debug(message.GetType().Name, "Message Unhandle");

    /// <summary>
    /// The lambda captures both service references, so every instance Props creates, including
    /// restarts, shares the same services.
    /// </summary>
    public static Props CreateProps(IHardwareInfoService hardwareInfoService, INetworkInfoService networkInfoService) => Props.Create(() => new WindowsHardwareActor(hardwareInfoService, networkInfoService));

    protected override void PreStart()
    {
        _log.Debug("Started.");
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        base.PostStop();
    }

    /// <summary>
    /// ReportException runs before base.PreRestart so the failed query gets an error reply instead
    /// of no reply.
    /// </summary>
    protected override void PreRestart(Exception cause, object? message)
    {
        ReportException(cause, message, Sender);
        base.PreRestart(cause, message);
    }

    private void Ready()
    {
        Receive<MapHardwareInfo>(msg =>
        {
            _log.Info(nameof(MapHardwareInfo), $"Requestor: {msg.RequesterId}");
            HandleRequestHardwareInfo(msg);
        });

        Receive<MapHardwareDrivesInfo>(msg =>
        {
            _log.Info(nameof(MapHardwareDrivesInfo), $"Requestor: {msg.RequesterId}");
            HandleRequestHardwareDrivesInfo(msg);
        });

        Receive<MapNetworkInterfacesInfo>(msg =>
        {
            _log.Info(nameof(MapNetworkInterfacesInfo), $"Requestor: {msg.RequesterId}");
            HandleRequestNetworkInterfacesInfo(msg);
        });
    }

    private void HandleRequestHardwareInfo(MapHardwareInfo msg)
    {
        var result = _hardwareInfoService.GetHardwareInfo();
        Sender.Tell(new MappedHardwareInfo(msg.RequesterId, result));
    }

    private void HandleRequestHardwareDrivesInfo(MapHardwareDrivesInfo msg)
    {
        var result = _hardwareInfoService.GetHardDriveInfos();
        // Each entry's value is cast to IHardwareDriveDetails under the same key to fit the reply
        // type.
        Sender.Tell(new MappedHardwareDrivesInfo(msg.RequesterId, new HardwareDrivesDetails(result.ToDictionary(x => x.Key, x => (IHardwareDriveDetails)x.Value))));
    }

    private void HandleRequestNetworkInterfacesInfo(MapNetworkInterfacesInfo msg)
    {
        var result = _networkInfoService.GetNetworkInterfacesInfo();
        // Same key-preserving cast as the drives handler, with values cast to
        // INetworkInterfaceDetails.
        Sender.Tell(new MappedNetworkInterfacesInfo(msg.RequesterId, new NetworkInterfacesDetails(result.ToDictionary(x => x.Key, x => (INetworkInterfaceDetails)x.Value))));
    }

    /// <summary>
    /// The parameter named Sender shadows the actor's Sender property. A message that is null or of
    /// any other type falls to default and gets no reply.
    /// </summary>
    private void ReportException(Exception cause, object? message, IActorRef Sender)
    {
        switch (message)
        {
            case MapHardwareInfo msg:
                Sender.Tell(new MappedHardwareInfo(msg.RequesterId, cause));
                break;

            case MapHardwareDrivesInfo msg:
                Sender.Tell(new MappedHardwareDrivesInfo(msg.RequesterId, cause));
                break;

            case MapNetworkInterfacesInfo msg:
                Sender.Tell(new MappedNetworkInterfacesInfo(msg.RequesterId, cause));
                break;

            default:
                break;
        }
    }

}
