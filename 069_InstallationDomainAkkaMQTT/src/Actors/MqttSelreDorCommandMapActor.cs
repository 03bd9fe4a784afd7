/*
 * Turns MQTT bodies arriving over distributed pub/sub into SelreDorCommand messages. Each
 * MqttBodyMessage is first sent to a digital-twin info actor. The handler blocks until that actor
 * replies, then passes the reply to the injected IMqttSelreDorCommandMap. A successful mapping is
 * published on the "SelreDorCommand" topic, while SelreDorCommandProcessed results from elsewhere
 * are only logged. Topic subscriptions are registered in PreStart and removed again in PostStop.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Ditto.Akka.Messages.Commands;
using Ixdalin.Ditto.Akka.Messages.Events;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.M2Mqtt.Akka.Messages;
using InstallationDomain.Akka.MQTT.Services;
using SharedDomain;
using SharedDomain.Messages.Commands;
using SharedDomain.Messages.Events;

using static Ixdalin.Foundation.ObjectExtensions;

namespace InstallationDomain.Akka.MQTT.Actors;

/// <summary>
/// Subscribes through distributed pub/sub to "MQTTMessage" and SelreDorCommandProcessed. It maps each
/// MQTT body into a SelreDorCommand and publishes it.
/// </summary>
public class MqttSelreDorCommandMapActor : ReceiveActor
{
    public static string Name = nameof(MqttSelreDorCommandMapActor);
    private readonly ILogging _log;

    private readonly IMqttSelreDorCommandMap _commandMap;
    private readonly IActorRef _mediator;
    /// <summary>
    /// Set only by the two-argument constructor; when it is null, it is resolved by path on first
    /// use and then cached.
    /// </summary>
    private ICanTell? _infoDigitalTwinActor;
    /// <summary>
    /// Overwritten by every successful mapping just before it is published.
    /// </summary>
    private SelreDorCommand? _sysCommand;

    /// <summary>
    /// Bounds each Ask to the info actor; fixed at 10 seconds in the constructor.
    /// </summary>
    private TimeSpan _timeout;

    /// <summary>
    /// PreStart and PostStop both iterate this list, so a topic added here is subscribed and
    /// unsubscribed alike.
    /// </summary>
    private readonly IEnumerable<string> _topicsSubscribe = new List<string>()
    {
        "MQTTMessage",
        nameof(SelreDorCommandProcessed)
    };

    public MqttSelreDorCommandMapActor(IMqttSelreDorCommandMap commandMap)
    {
        _commandMap = ThrowIfNull(commandMap);

        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());

        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _timeout = TimeSpan.FromSeconds(10);
        
        // Installs the Ready handlers; without this call the actor would have no receive handlers.
        Become(Ready);
    }

    /// <summary>
    /// The chained constructor runs first, so logging, mediator and timeout are already set when
    /// the actor reference is stored.
    /// </summary>
    public MqttSelreDorCommandMapActor(IMqttSelreDorCommandMap commandMap, ICanTell infoDigitalTwinActor)
        :this(commandMap)
    {
        _infoDigitalTwinActor  = infoDigitalTwinActor;
    }

    public static Props CreateProps(IMqttSelreDorCommandMap commandMap)
    {
        return Props.Create<MqttSelreDorCommandMapActor>(commandMap);
    }
    
    public static Props CreateProps(IMqttSelreDorCommandMap commandMap, ICanTell infoDigitalTwinActor)
    {
        return Props.Create<MqttSelreDorCommandMapActor>(commandMap, infoDigitalTwinActor);
    }

    /// <summary>
    /// Logs the type name of any message no handler matched at debug level; base.Unhandled is not
    /// called.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    } 
    
    #region Lifetime Configuration

    protected override void PreStart()
    {
        _log.Debug("Started.");
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    #endregion


    private void Ready()
    {
        Receive<MqttBodyMessage>(msg =>
        {
            _log.Info(nameof(MqttBodyMessage), $"Topic: {msg.Topic} - Body: {msg.Body.Length}");
            HandleReceivedMqttMessage(msg);
        });

        // The IsOk and IsError guards pick the handler; a result with neither set falls through to
        // Unhandled.
        Receive<SelreDorCommandProcessed>(msg => msg.Info.IsOk, msg =>
        {
            _log.Info(nameof(SelreDorCommandProcessed), $"RequesterId: {msg.RequesterId} - Component: {msg.Info.Ok.ComponentName} - CommandType: {msg.Info.Ok.CommandType}");
        });
        Receive<SelreDorCommandProcessed>(msg => msg.Info.IsError, msg =>
        {
            _log.Error(nameof(SelreDorCommandProcessed), $"RequesterId: {msg.RequesterId} - ErrorMessage: {msg.Info.Error.Message}");
        }); 
    }
    
    
    private void HandleReceivedMqttMessage(MqttBodyMessage msg)
    {
        // Map the Topic Content
        var response = GetSoftwareUpdatableOperationInfo(msg.Body);
        // On either failure the message is dropped after a warning and nothing is published.
        if (response.Response.IsError)
        {
            _log.Warning("Error on Get Digital Twin Operation Info: " + response.Response.Error.Message);
            return;
        }         

        var commandResult = _commandMap.MapMqttToCommand(response.Response.Ok);
        if (commandResult.IsError)
        {
            _log.Warning("Error mapping Mqtt to Command: " + commandResult.Error.Message + ".");
            return;
        }

        _sysCommand = commandResult.Ok;

        // Subscribers must use the exact topic name "SelreDorCommand".
        _mediator.Tell(new Publish(nameof(SelreDorCommand), _sysCommand), Self);

        _log.Info(
            "====================================================================================================================================================== OPERATION START "
        );
    }
    
    /// <summary>
    /// Blocks the actor until the reply arrives or _timeout elapses; a timeout makes GetResult
    /// throw inside the MqttBodyMessage handler.
    /// </summary>
    private MappedSoftwareUpdatableOperationInfo GetSoftwareUpdatableOperationInfo(byte[] content)
    {
        if (_infoDigitalTwinActor == null)
        {
            _infoDigitalTwinActor = Context.System.ActorSelection("akka://" + Context.System.Name + "/user/DigitalTwinInfo");
        }
        
        var response = _infoDigitalTwinActor.Ask<MappedSoftwareUpdatableOperationInfo>(
            new MapSoftwareUpdatableOperationInfo(content), _timeout);
        
        return response.GetAwaiter().GetResult();
    }
    
}
