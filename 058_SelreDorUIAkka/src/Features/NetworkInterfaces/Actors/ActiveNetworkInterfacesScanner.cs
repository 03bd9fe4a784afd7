/*
 * Actor that polls the operating system's network interfaces every second through
 * IOperationSystemMapper and publishes how many are Up with a non-blank IPv4 address. A periodic
 * timer sends the actor a ScanNetworkInterfaces command. Each successful lookup yields one
 * ActiveNetworkInterfacesFound event on IComponentBus; a failed lookup produces only a debug log
 * entry.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using Akka.Actor;
using Akka.Event;
using SelreDor.UI.Akka.Features.NetworkInterfaces.Messages.Commands;
using SelreDor.UI.Akka.Features.NetworkInterfaces.Messages.Events;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.CrossCutting.Extensions;

namespace SelreDor.UI.Akka.Features.NetworkInterfaces.Actors;

/// <summary>
/// An actor that periodically scans the network interfaces of the operating system and publishes the number of active ones.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class ActiveNetworkInterfacesScanner : UntypedActor, IWithTimers
{
	public const string NAME = nameof(ActiveNetworkInterfacesScanner);

	private readonly ILoggingAdapter _log;
	private readonly IOperationSystemMapper _operationSystemMapper;
	private readonly IComponentBus _bus;

	public ActiveNetworkInterfacesScanner(IOperationSystemMapper operationSystemMapper, IComponentBus bus)
	{
		_log = Context.GetLogger();
		_operationSystemMapper = operationSystemMapper;
		_bus = bus;
	}

	public ITimerScheduler? Timers { get; set; }

	protected override void PreStart()
	{
		// Akka fills Timers because the actor implements IWithTimers, and a zero initial delay
		// makes the first scan immediate. The command object is built only once, so every tick
		// carries the same correlation id.
		Timers!.StartPeriodicTimer(key: "ScanInterfaces", msg: new ScanNetworkInterfaces(Guid.NewGuid()), initialDelay: TimeSpan.FromMilliseconds(0), interval: TimeSpan.FromSeconds(1));
		base.PreStart();
	}

	public override void AroundPostStop()
	{
		base.AroundPostStop();
		Timers!.CancelAll();
	}

	protected override void OnReceive(object message)
	{
		if (message is ScanNetworkInterfaces scanCommand)
		{
			_log.ReceiveMessageDebug(NAME, scanCommand, Sender);

			if (!_operationSystemMapper.TryGetNetworkInterfacesInfo(scanCommand.CorrelationId, out var outcome)) _log.Debug("Error getting Network Interfaces: {error}", outcome.Error?.Message);
			else
			{
				_log.Debug($"Network interfaces obtained: {outcome.Ok!.Count}");

				// The query is lazy and enumerated twice below, once for the log and once for the
				// event count. With three interfaces, one of them Down, the count is 2.
				IEnumerable<DTOs.NetworkInterfaceDetails> activeNetworkInterfaces = outcome.Ok
					.Where(kvp => !string.IsNullOrWhiteSpace(kvp.Value.IPv4) && kvp.Value.Status.Equals(OperationalStatus.Up))
					.Select(kvp => kvp.Value);

				_log.Debug($"Valid network interfaces obtained: {activeNetworkInterfaces.Count()}");
				_bus.Publish(new ActiveNetworkInterfacesFound(scanCommand.CorrelationId, activeNetworkInterfaces.Count()));
			}
		}
	}
}
