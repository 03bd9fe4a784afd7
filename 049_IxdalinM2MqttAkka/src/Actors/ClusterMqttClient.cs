/*
 * Bridges one MQTT connection into the Akka cluster. At construction the actor creates a child
 * through the injected factory and asks it to connect. It then switches between a Disconnected and
 * a Connected behavior as the child reports MqttConnected or MqttDisconnected. Subscribe,
 * unsubscribe and publish commands go to the child. Connection changes go out on the
 * "MqttHeartbeat" pub-sub topic, and incoming MqttBodyMessage payloads go out on "MQTTMessage",
 * both through the distributed pub-sub mediator.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Util.Internal;
using Ixdalin.M2Mqtt.Akka.Configurations;
using Ixdalin.M2Mqtt.Akka.Extensions;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.M2Mqtt.Akka.Messages.Events;
using Ixdalin.M2Mqtt.Akka.Services.Contract;
using Microsoft.Extensions.Options;
using System.Text;

namespace Ixdalin.M2Mqtt.Akka.Actors
{
  public sealed class ClusterMqttClient : ReceiveActor
  {
    public const string Name = nameof(ClusterMqttClient);

    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly IActorFactory _actorFactory;
    private readonly MqttClientOptions _options;

    private IActorRef _mqttClientActor;
    /// <summary>
    /// Creates the child on first access and caches it, so the constructor and every handler talk
    /// to the same child; the factory receives this actor's Context, so the child is created under
    /// this actor.
    /// </summary>
    private IActorRef MqttActor
    {
      get
      {
        return _mqttClientActor ??= _actorFactory.CreateActor("MqttClientManager", Context);
      }
    }
    /// <summary>
    /// Pub-sub topics this actor joins in PreStart and leaves in PostStop.
    /// </summary>
    private readonly string[] topicsSubscribe = ["MQTT"];

    public ClusterMqttClient(IOptions<MqttClientOptions> options, IActorFactory actorFactory)
    {
      ArgumentNullException.ThrowIfNull(actorFactory);
      _actorFactory = actorFactory;

      _log = Context.GetLogger();
      _mediator = DistributedPubSub.Get(Context.System).Mediator;
      _options = options.Value;
      // Sent before the behavior is chosen; the child's reply arrives later as a message and is
      // handled by Disconnected. The password bytes become a string through the platform default
      // encoding.
      MqttActor.Tell(new MqttConnect(Guid.NewGuid(), _options.ClientID, _options.Username, Encoding.Default.GetString(_options.Password)));

      Become(Disconnected);
    }

    public static Props CreateProps(IOptions<MqttClientOptions> options, IActorFactory actorFactory)
    {
      return Props.Create<ClusterMqttClient>(options, actorFactory);
    }

    protected override void PreStart()
    {
      topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

      base.PreStart();
    }

    protected override void PostStop()
    {
      topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

      base.PostStop();
    }

    /// <summary>
    /// Behavior while no broker session is up. MqttConnected switches to Connected and announces
    /// the change. Subscription commands are still forwarded, but MqttBodyMessage and MqttPublish
    /// have no handler here.
    /// </summary>
    private void Disconnected()
    {
      Receive<MqttConnect>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender);
        MqttActor.Tell(msg);
      });

      Receive<MqttConnected>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender);
        Become(Connected);
        _mediator.Tell(new Publish("MqttHeartbeat", msg));
      });

      Receive<MqttSelfSubscribe>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender, "Disconnected");
        // Rewrites the request so that this actor, not the original sender, is the subscriber
        // named in the MqttSubscribe.
        MqttActor.Tell(new MqttSubscribe(msg.CorrelationId, msg.Topics, msg.QoS, Self));
      });

      Receive<MqttSubscribe>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender, "Disconnected");
        MqttActor.Tell(msg);
      });

      Receive<MqttUnsubscribe>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender, "Disconnected");
        MqttActor.Tell(msg);
      });
    }

    private void Connected()
    {
      Receive<MqttDisconnect>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender);
        MqttActor.Tell(msg);
      });

      // On loss of the session the actor returns to Disconnected and announces it. It then passes
      // the event to the child and at once asks for a new connection, reusing the event's
      // correlation id.
      Receive<MqttDisconnected>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender);
        Become(Disconnected);
        _mediator.Tell(new Publish("MqttHeartbeat", msg));
        MqttActor.Tell(msg);
        MqttActor.Tell(new MqttConnect(msg.CorrelationId, _options.ClientID, _options.Username, Encoding.Default.GetString(_options.Password)));
      });

      Receive<MqttSelfSubscribe>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender, "Connected");
        MqttActor.Tell(new MqttSubscribe(msg.CorrelationId, msg.Topics, msg.QoS, Self));
      });

      Receive<MqttSubscribe>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender, "Connected");
        MqttActor.Tell(msg);
      });

      Receive<MqttUnsubscribe>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender, "Connected");
        MqttActor.Tell(msg);
      });

      // Payloads received from the broker are fanned out to cluster subscribers of "MQTTMessage".
      Receive<MqttBodyMessage>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender);
        _mediator.Tell(new Publish("MQTTMessage", msg));
      });

      Receive<MqttPublish>(msg =>
      {
        _log.ReceiveMessageInfo(Name, msg, Sender);
        MqttActor.Tell(msg);
      });
    }
  }
}
