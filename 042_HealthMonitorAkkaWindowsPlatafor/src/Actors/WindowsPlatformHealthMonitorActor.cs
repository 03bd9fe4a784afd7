/*
 * Reports the host's uptime as a metric reading on request over Akka distributed pub-sub. The
 * actor joins the "FetchMetricsReading" topic when it starts and leaves it when it stops. For each
 * request it asks a platform-info actor for uptime data. It then wraps the hours in a one-entry
 * reading dictionary and publishes the result on the "MetricsReadingReceived" topic.
 */
using System.Collections.Generic;
using Akka.Actor;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using HealthMonitor.Akka.DTO;
using HealthMonitor.Akka.DTO.Interface;
using HealthMonitor.Akka.Messages.Commands;
using HealthMonitor.Akka.Messages.Events;
using Akka.Cluster.Tools.PublishSubscribe;
using Ixdalin.WindowsPlatform.Akka.Messages.Queries;
using Akka.Logger.Serilog;


namespace HealthMonitor.Akka.WindowsPlataform.Actors;

public class WindowsPlatformHealthMonitorActor : ReceiveActor
{
    public const string Name = "WindowsPlatformHealthMonitorActor";
    
    private const string PROVIDER_NAME = "Operation_System";

    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    /// <summary>
    /// Holds a path-based selection by default, which the second constructor replaces with the
    /// injected target.
    /// </summary>
    private ICanTell _infoPlatformActor;


    /// <summary>
    /// These topics are joined in PreStart and left in PostStop, so the actor gets requests only
    /// while it is running.
    /// </summary>
    private readonly IEnumerable<string> topicsSubscribe = new List<string> { "FetchMetricsReading" };

    public WindowsPlatformHealthMonitorActor()
    {
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        // Points to the actor at /user/PlatformInfo inside this same actor system, looked up by
        // path.
        _infoPlatformActor = Context.System.ActorSelection("akka://" + Context.System.Name + "/user/PlatformInfo");

        Become(Ready);
    }

    /// <summary>
    /// Calls the parameterless constructor first, so the default selection is built and then
    /// overwritten.
    /// </summary>
    public WindowsPlatformHealthMonitorActor(ICanTell infoPlatformActor ) : this() => 
        _infoPlatformActor = infoPlatformActor;

    public static Props CreateProps()
    {
        return Props.Create<WindowsPlatformHealthMonitorActor>();
    }

    public static Props CreateProps( ICanTell infoPlatformActor ) =>
        Props.Create<WindowsPlatformHealthMonitorActor>( infoPlatformActor );

    protected override void Unhandled(object message) =>
        _log.Debug($"{message.GetType().Name}", "Message Unhandle");

    protected override void PreStart()
    {
        _log.Debug("Started.");
        topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self, null)));

        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self, null)));

        base.PostStop();
    }

    private void Ready()
    {
        Receive<FetchMetricsReading>(msg =>
        {
            _log.Info( "FetchMetricsReading", $"Requestor: {msg.RequestorId}");

            // The handler returns without waiting for the reply, and the reading is published from
            // the continuation once the ask finishes.
            _infoPlatformActor.Ask<MappedUpTimeInfo>( new MapUpTimeInfo())
            .ContinueWith( task => 
            {
                var res = task.Result;

                var quotas = new Dictionary<string, IMetricReadingDetails>() {
                    { WindowsInfo.UpTime.Name, 
                        new MetricReadingDetails( WindowsInfo.UpTime.Name, WindowsInfo.UpTime.Unit, res.UpTimeInSeconds.TotalHours.ToString())
                    }
                };
                
                var publish = new MetricsReadingReceived( PROVIDER_NAME, quotas );
                _mediator.Tell (new Publish("MetricsReadingReceived", publish));

            });
        });


    }
  
}
