/*
 * Wraps one MQTT client in an actor that tracks whether the broker connection is up and passes
 * incoming publications on to subscriber actors. PreStart sets up the client through
 * IMqttClientService and hooks three client events, and PostStop unhooks them. Commands are
 * handled by the Disconnected and Connected behaviours, which share the subscriber list and the
 * stored requestor. Client events arrive as callbacks from the client rather than as mailbox
 * messages, so the subscriber list is locked wherever it is changed or iterated.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Ixdalin.M2Mqtt.Akka.Configurations;
using Ixdalin.M2Mqtt.Akka.Extensions;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.M2Mqtt.Akka.Messages.Events;
using Ixdalin.M2Mqtt.Akka.Services.Contract;
using Microsoft.Extensions.Options;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace Ixdalin.M2Mqtt.Akka.Actors;

public sealed class MqttClientManager : ReceiveActor
{
    public const string Name = nameof(MqttClientManager);

    private readonly ILoggingAdapter _log;

    private readonly MqttClientOptions _options;

    private readonly IMqttClientService _mqttClientService;
    
    /// <summary>
    /// Actors that are sent each incoming publication; each one is watched so that its Terminated
    /// message removes it.
    /// </summary>
    private readonly IList<IActorRef> _subscribers;
    
    /// <summary>
    /// Sender of the latest MqttConnect; connection-closed events are reported to this actor, not
    /// to Self.
    /// </summary>
    private IActorRef _requestor;

    public MqttClientManager(
        MqttClientOptions options,
        IMqttClientService mqttClientService)
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(mqttClientService);
        
        _options = options;
        _mqttClientService = mqttClientService;

        _log = Context.GetLogger();

        _subscribers = new List<IActorRef>();

        // Until a connect succeeds, only connect, subscribe, unsubscribe and Terminated are
        // handled.
        Become(Disconnected);
    }

    public static Props CreateProps(MqttClientOptions options, IMqttClientService mqttClientService)
    {
        return Props.Create<MqttClientManager>(options, mqttClientService);
    }

    protected override void PreStart()
    {
        _mqttClientService.InitMqttClient(_options);

        _mqttClientService.RegisterMqttClientEvents(
            OnConnectionClosed,
            OnMqttMsgPublishReceived,
            OnMqttMsgSubscribed);

        base.PreStart();
    }

    protected override void PostStop()
    {
        _mqttClientService.UnregisterMqttClientEvents(
            OnConnectionClosed,
            OnMqttMsgPublishReceived,
            OnMqttMsgSubscribed);
        
        lock (_subscribers)
        {
            _subscribers.Clear();
        }
        
        base.PostStop();
    }

    protected override void PreRestart(Exception cause, object message)
    {
        // Logs the inner exception's message when there is one, otherwise the exception's own
        // message.
        _log.Error($"Connecting to the broker failed - {cause.InnerException?.Message ?? cause.Message}");
        // Puts the failing message back in the mailbox with its original sender, so the restarted
        // instance handles it again. That instance starts in Disconnected with a newly set up
        // client, and a message that keeps throwing is sent again on each restart.
        Self.Tell(message, Sender);
        base.PreRestart(cause, message);
    }

    private void Disconnected()
    {
        Receive<MqttConnect>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            _requestor = Sender;
            
            var connected = _mqttClientService.ConnectToBroker(msg);
            // On a false result no reply is sent and the actor stays Disconnected.
            if (connected)
            {
                Sender.Tell(new MqttConnected(msg.CorrelationId));
                Become(Connected);
            }
        });
        
        // Subscriptions are also accepted while disconnected; the acknowledgement is sent only if
        // the client reports a live connection.
        Receive<MqttSubscribe>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, "Disconnected");

            SubscribeToMqttClient(msg);
        });
        
        Receive<MqttUnsubscribe>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, "Disconnected");
            
            UnsubscribeFromMqttClient(msg);
                
        });

        Receive<Terminated>(msg =>
        {
            UnwatchSubscriber(msg.ActorRef);
        });
    }

    private void Connected()
    {
        Receive<MqttDisconnect>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            var disconnected = _mqttClientService.DisconnectFromBroker();
            // If the disconnect call returns false, the actor stays Connected.
            if (disconnected)
            {
                Become(Disconnected);
            }
        });
        
        Receive<MqttDisconnected>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            Become(Disconnected);
        });
        
        Receive<MqttSubscribe>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, "Connected");

            SubscribeToMqttClient(msg);
        });
        
        Receive<MqttUnsubscribe>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, "Connected");
            
            UnsubscribeFromMqttClient(msg);
                
        });

        Receive<Terminated>(msg =>
        {
            UnwatchSubscriber(msg.ActorRef);
        });
        
        // Publishing is handled only in this behaviour, so in Disconnected an MqttPublish goes
        // unhandled; the service's boolean result is ignored.
        Receive<MqttPublish>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            
            _mqttClientService.PublishMessageOnBroker(msg);
        });
    }

    private void SubscribeToMqttClient(MqttSubscribe msg)
    {
        var result = _mqttClientService.SubscribeToBroker(msg);

        // Only a positive result from the service records the subscriber. The Contains check keeps
        // one entry and one watch per actor when it subscribes again.
        if (result > 0 && !_subscribers.Contains(msg.Subscriber))
        {
            lock (_subscribers)
            {
                _subscribers.Add(msg.Subscriber);
            }
            Context.Watch(msg.Subscriber);
        }

        // MqttConnected serves as the acknowledgement and carries the request's correlation id;
        // nothing is sent back while the client is not connected.
        if (_mqttClientService.MqttClientIsConnected())
        {
            Sender.Tell(new MqttConnected(msg.CorrelationId));
        }
    }
    
    private void UnsubscribeFromMqttClient(MqttUnsubscribe msg)
    {
        // The broker result is not checked, and the subscriber leaves the list whatever it
        // returns; its watch stays in place.
        _mqttClientService.UnsubscribeFromBroker(msg);
        lock (_subscribers)
        {
            _subscribers.Remove(msg.Subscriber);
        }

        if (_mqttClientService.MqttClientIsConnected())
        {
            Sender.Tell(new MqttConnected(msg.CorrelationId));
        }
    }
    
    private void UnwatchSubscriber(IActorRef subscriber)
    {
        Context.Unwatch(subscriber);
        lock (_subscribers)
        {
            _subscribers.Remove(subscriber);
        }
    }

    private void OnConnectionClosed(object sender, EventArgs e)
    {
        _log.Debug("[{ReceiverName}] Connection closed.", Name);
        // Uses a new Guid because no request exists to correlate this event with.
        _requestor.Tell(new MqttDisconnected(Guid.NewGuid()));
    }
    
    private void OnMqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
    {
        _log.Debug("[{ReceiverName}] Publish received on topic {Topic}.", Name, e.Topic);
        
        // publish message (e.message) as new event.
        lock (_subscribers)
        {
            // Each subscriber is sent each publication, and the message carries the event's topic
            // and payload.
            foreach (var subscriber in _subscribers)
            {
                subscriber.Tell(new MqttBodyMessage(Guid.NewGuid(), e.Topic, e.Message));
            }
        }
    }

    private void OnMqttMsgSubscribed(object sender, MqttMsgSubscribedEventArgs e)
    {
        _log.Debug("[{ReceiverName}] Subscribe received, message id: {MessageId}.", Name, e.MessageId);
    }
}
