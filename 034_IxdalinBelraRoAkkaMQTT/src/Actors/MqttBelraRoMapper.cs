/*
 * Bridges MQTT traffic and the cluster's distributed pub-sub topics through the mediator. When
 * MQTT connects, it asks for QoS 1 subscriptions to the connection and response topics by
 * publishing to the "MQTT" topic. Incoming MQTT bodies are sorted by topic: connection and
 * response messages become provisioning events, and command topics become install or reboot
 * operations. FinishProvision fills in the device-specific command and event topics, and
 * CancelProvision resets them. PublishChanges and the command routing read that shared state, so
 * changes are only sent once provisioning has finished.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Util.Internal;
using Ixdalin.BelraRo.Akka.Extensions;
using Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;
using Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands;
using Ixdalin.BelraRo.Akka.MQTT.Configuration;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.M2Mqtt.Akka.Extensions;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.M2Mqtt.Akka.Messages.Events;
using Microsoft.Extensions.Options;
using System.Text;
using CancelProvision = Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands.CancelProvision;
using RequestIdentifier = Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands.RequestIdentifier;
using FinishProvision = Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands.FinishProvision;

namespace Ixdalin.BelraRo.Akka.MQTT.Actors;

public class MqttBelraRoMapper : ReceiveActor
{
    public const string Name = nameof(MqttBelraRoMapper);
    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly BelraRoMqttOptions _options;

    /// <summary>
    /// Pub-sub topics the actor joins in PreStart and leaves in PostStop. The same array is used
    /// both times, so every subscription made is also removed.
    /// </summary>
    private readonly string[] _topicsSubscribe =
    [
        "MQTTMessage",
            "MqttHeartbeat",
            CancelProvision.TOPIC,
            RequestIdentifier.TOPIC,
            FinishProvision.TOPIC,
            PublishChanges.TOPIC,
        ];

    /// <summary>
    /// Holds the raw CommandTopic template until FinishProvision replaces it with the
    /// device-specific topic. CancelProvision restores the template.
    /// </summary>
    private string _commandsTopicSubscribe;
    /// <summary>
    /// Stays empty until FinishProvision sets it. An empty value is how PublishChanges knows the
    /// device is not provisioned.
    /// </summary>
    private string _eventTopicPublish;

    #region Constructor
    //========================= Constructor and Props Method =========================

    public MqttBelraRoMapper(IOptions<BelraRoMqttOptions> options)
    {
        // Throws before any state is set or the actor's behaviour is chosen.
        ArgumentNullException.ThrowIfNull(options, nameof(options));

        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _options = options.Value;

        // The validator registered in ServiceCollection makes options.Value throw when any topic
        // is blank, so the null-forgiving operators here and below rely on that.
        _commandsTopicSubscribe = _options.CommandTopic!;
        _eventTopicPublish = string.Empty;

        // Initialize the default behavior
        Become(Ready);
    }

    /// <summary>
    /// The lambda captures the options instance, so every actor created from these Props shares it.
    /// </summary>
    public static Props CreateProps(IOptions<BelraRoMqttOptions> options) => Props.Create(() => new MqttBelraRoMapper(options));
    #endregion

    #region Internal methods
    //========================= Internal methods Region =========================

    protected override void PreStart()
    {
        // Subscribe in the topics
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

        base.PreStart();
    }

    protected override void PostStop()
    {
        // UnSubscribe to the topics
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

        base.PostStop();
    }

    #endregion

    #region Receive methods

    //========================= Receive methods Region  =========================

    private void Ready()
    {
        // Sends two separate subscribe requests, one topic each, both at QoS 1, and reuses the
        // connection's correlation id.
        Receive<MqttConnected>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            MqttSelfSubscribe subscribeConnectionTopic = new(msg.CorrelationId, [_options.ConnectionTopic!], [(byte)1]);
            MqttSelfSubscribe subscribeResponseTopic = new(msg.CorrelationId, [_options.ResponseTopic!], [(byte)1]);

            _mediator.Tell(new Publish("MQTT", subscribeConnectionTopic));
            _mediator.Tell(new Publish("MQTT", subscribeResponseTopic));
        });

        // Drops both standing subscriptions, then announces ConnectionLost so other actors can
        // react to the disconnect.
        Receive<MqttDisconnected>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            MqttUnsubscribe unsubscribeConnectionTopic = new(msg.CorrelationId, [_options.ConnectionTopic!]);
            MqttUnsubscribe unsubscribeResponseTopic = new(msg.CorrelationId, [_options.ResponseTopic!]);

            _mediator.Tell(new Publish("MQTT", unsubscribeConnectionTopic));
            _mediator.Tell(new Publish("MQTT", unsubscribeResponseTopic));

            ConnectionLost connectionLost = new(msg.CorrelationId);
            _mediator.Tell(new Publish(ConnectionLost.TOPIC, connectionLost));
        });

        Receive<MqttBodyMessage>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Removes the wildcard so the template can be used as a prefix. For example,
            // "dev/42/cmd/#" becomes "dev/42/cmd/", and a topic without '#' is kept whole.
            string commandsTopicSubscribeWithoutWildcard = _commandsTopicSubscribe.Split("#").First();
            // Contains is a substring test, so any topic that contains one of the three values
            // passes. Before FinishProvision, the command prefix still holds the unreplaced
            // template. Messages with an empty body are dropped even when the topic matches.
            if (!new[] { _options.ConnectionTopic!, _options.ResponseTopic!, commandsTopicSubscribeWithoutWildcard }.Any(msg.Topic.Contains) || msg.Body.Length == 0)
            {
                _log.Debug("[{ReceiverName}] MQTT message is not for me");
                return;
            }

            // An exact match is checked after the looser Contains filter, and the connection topic
            // is tested before the response topic.
            if (msg.Topic.Equals(_options.ConnectionTopic))
            {
                _log.Debug("[{ReceiverName}] Edge Connection", Name);

                ConnectionUpdated newConnection = new(msg.CorrelationId, msg.Body);
                _mediator.Tell(new Publish(ConnectionUpdated.TOPIC, newConnection));

                return;
            }

            if (msg.Topic.Equals(_options.ResponseTopic))
            {
                _log.Debug("[{ReceiverName}] Edge Response", Name);

                Provisioned newProvision = new(msg.CorrelationId, msg.Body);
                _mediator.Tell(new Publish(Provisioned.TOPIC, newProvision));

                return;
            }

            // Takes the last path segment as the command name, so "dev/42/cmd/reboot" gives
            // "reboot". The comparisons below are ordinal and case-sensitive.
            string command = msg.Topic.Split("/").Last();

            //install : software update
            if (command.Equals(BelraRoMqtt.Commands.Install))
            {
                _log.Debug("[{ReceiverName}] Install command received", Name);

                InstallOperation installUpdate = new(msg.CorrelationId, msg.Body);
                _mediator.Tell(new Publish(InstallOperation.TOPIC, installUpdate));

                return;
            }

            //reboot
            if (command.Equals(BelraRoMqtt.Commands.Reboot))
            {
                _log.Debug("[{ReceiverName}] Reboot command received", Name);

                RebootOperation rebootCmd = new(msg.CorrelationId, msg.Body);
                _mediator.Tell(new Publish(RebootOperation.TOPIC, rebootCmd));

                return;
            }

            // The topic passed the filter, but its last segment is neither install nor reboot, so
            // the message is dropped.
            _log.Debug("[{ReceiverName}] Message not allowed", Name);
        });
        Receive<RequestIdentifier>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Forwards the identifier request content unchanged to RequestTopic at QoS 1.
            MqttPublish publish = new(msg.CorrelationId, _options.RequestTopic!, msg.Content, 1);
            _mediator.Tell(new Publish("MQTT", publish));
        });
        Receive<FinishProvision>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Fills in the placeholders. For example, the template "dev/{deviceId}/cmd/#" with
            // DeviceId "42" becomes "dev/42/cmd/#", and "t/{tenantId}/d/{deviceId}" with TenantId
            // "7" becomes "t/7/d/42". A template with no placeholder is left unchanged.
            _commandsTopicSubscribe = _options.CommandTopic!.Replace("{deviceId}", msg.DeviceId);
            _eventTopicPublish = _options.EventTopic!.Replace("{tenantId}", msg.TenantId).Replace("{deviceId}", msg.DeviceId);

            MqttSelfSubscribe command = new(msg.CorrelationId, [_commandsTopicSubscribe], [(byte)1]);
            _mediator.Tell(new Publish("MQTT", command));

            _log.Info("[{ReceiverName}] PROVISION FINISH ======================================================================================================================================================", Name);
        });
        Receive<CancelProvision>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // The unsubscribe message is built before the reset below, so it names the
            // device-specific topic. Swapping the two steps would unsubscribe from the template
            // instead.
            MqttUnsubscribe unsubscribe = new(msg.CorrelationId, [_commandsTopicSubscribe]);
            _commandsTopicSubscribe = _options.CommandTopic!;

            // Clearing this makes later PublishChanges messages be dropped until the next
            // FinishProvision.
            _eventTopicPublish = string.Empty;

            _mediator.Tell(new Publish("MQTT", unsubscribe));
        });
        Receive<PublishChanges>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Guards against publishing before provisioning, or after a cancel, when no event
            // topic exists.
            if (string.IsNullOrWhiteSpace(_eventTopicPublish))
            {
                _log.Debug("Not Provisioned > Event Topic is empty");
                return;
            }

            foreach (string change in msg.Changes)
            {
                // On .NET Core and later, Encoding.Default is UTF-8.
                byte[] toSend = Encoding.Default.GetBytes(change);

                // Each change becomes its own QoS 1 MQTT publish, and all of them share the
                // incoming correlation id.
                MqttPublish command = new(msg.CorrelationId, _eventTopicPublish, toSend, 1);
                _mediator.Tell(new Publish("MQTT", command));
            }

            _log.Debug("[{ReceiverName}] Changes Published.", Name);
        });
    }
    #endregion
}
