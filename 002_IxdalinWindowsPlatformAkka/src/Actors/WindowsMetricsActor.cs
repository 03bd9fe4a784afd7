/*
 * Replies to MapUpTimeInfo with the time since system start, echoing the query's RequesterId.
 * There is no PreRestart override, so a failure sends no error reply, and Unhandled only logs
 * unknown messages.
 */
using Akka.Actor;
using Akka.Logger.Serilog;

using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.WindowsPlatform.Akka.Messages.Queries;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;

using System;

namespace Ixdalin.WindowsPlatform.Akka.Actors;

public class WindowsMetricsActor : ReceiveActor
{
    public const string Name = "WindowsMetricsActor";
    private readonly ILogging _log;

    public WindowsMetricsActor()
    {
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        Become(Ready);
    }

    protected override void Unhandled(object message) => _log.Debug(message.GetType().Name, "Message Unhandle");

    public static Props CreateProps() => Props.Create(() => new WindowsMetricsActor());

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

    private void Ready()
    {
        Receive<MapUpTimeInfo>(msg =>
        {
            _log.Info(nameof(MapUpTimeInfo), $"Requestor: {msg.RequesterId}");
            HandleRequestUpTimeInfo(msg);
        });
    }

    /// <summary>
    /// Environment.TickCount64 counts milliseconds since system start. For example, 90,000 becomes
    /// a TimeSpan of 1 minute 30 seconds.
    /// </summary>
    private void HandleRequestUpTimeInfo(MapUpTimeInfo msg) => Sender.Tell(new MappedUpTimeInfo(msg.RequesterId, TimeSpan.FromMilliseconds(Environment.TickCount64)));

}
