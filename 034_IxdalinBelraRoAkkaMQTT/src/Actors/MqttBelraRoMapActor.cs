/*
 * Links cluster pub-sub to the MQTT connection for provisioning. It listens on six mediator
 * topics. When MQTT connects, it asks the "MQTT" topic to subscribe to the configured connection
 * and response topics, and it drops them again on disconnect. Incoming MQTT bodies on those two
 * topics are republished as ConnectionUpdated or Provisioned events. RequestIdentifier,
 * FinishProvision, CancelProvision and ModifyCommand become MQTT publish, subscribe or unsubscribe
 * commands sent to "MQTT". All traffic goes through the one mediator reference fetched in the
 * constructor, and the options are read once there.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.M2Mqtt.Akka.Messages.Events;
using Ixdalin.M2Mqtt.Akka.Messages;
using Microsoft.Extensions.Options;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using System;
using System.Collections.Generic;
using Akka.Logger.Serilog;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.MQTT.Services;
using Ixdalin.BelraRo.Akka.Messages.Events;
using Ixdalin.Foundation;
using ConnectionUpdated = Ixdalin.BelraRo.Akka.Messages.Events.ConnectionUpdated;
using RequestIdentifier = Ixdalin.BelraRo.Akka.Messages.Commands.RequestIdentifier;
using MqttBodyMessage = Ixdalin.M2Mqtt.Akka.Messages.MqttBodyMessage;

namespace Ixdalin.BelraRo.Akka.MQTT.Actors
{
    public class MqttBelraRoMapActor : ReceiveActor
    {
        public const string Name = "MqttBelraRoMapActor";
        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly IMqttBelraRoMap _mqttBelraRoMap;
        private readonly BelraRoMqttOptions _options;

        /// <summary>
        /// Mediator topics joined in PreStart and left in PostStop; Ready dispatches whatever
        /// arrives by its message type, not by which of these topics carried it.
        /// </summary>
        private readonly IEnumerable<string> topicsSubscribe = new List<string>()
        {
            "MQTTMessage",
            "MqttHeartbeat",
            "RequestIdentifier",
            "FinishProvision",
            "ModifyCommand",
            "CancelProvision"
        };

        public MqttBelraRoMapActor(IOptions<BelraRoMqttOptions> options, IMqttBelraRoMap mqttBelraRoMap)
        {
            // Construction fails here if no map is given, before the logger or mediator is set up.
            _mqttBelraRoMap = mqttBelraRoMap.ThrowIfNull(nameof(mqttBelraRoMap));

            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            // Value is read once, so this actor keeps the option values it saw at construction.
            _options = options.Value;

            // Registers the Ready handlers; the actor never switches to another behavior, so these
            // are its only handlers.
            Become(Ready);
        }

        public static Props CreateProps(
            IOptions<BelraRoMqttOptions> options,
            IMqttBelraRoMap mqttBelraRoMap) =>
            Props.Create<MqttBelraRoMapActor>(
                options,
                mqttBelraRoMap);

        /// <summary>
        /// Does not call the base, so a message with no handler is only logged at debug level under
        /// its type name.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, $"Message Unhandle");
        }

        protected override void PreStart()
        {
            _log.Debug("Started.");

            topicsSubscribe.ForEach(topic =>
            {
                _mediator.Tell(new Subscribe(topic, Self));
            });

            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");

            topicsSubscribe.ForEach(topic =>
            {
                _mediator.Tell(new Unsubscribe(topic, Self));
            });

            base.PostStop();
        }

        private void Ready()
        {
            Receive<MqttConnected>(msg =>
            {
                _log.Info("MqttConnected", $"{msg.CommandCorrelationId}");
                SubscribeToProvisioningTopics();
            });
            Receive<MqttDisconnected>(msg =>
            {
                _log.Info("MqttDisconnected", $"{msg.CommandCorrelationId}");
                UnsubscribeFromProvisioningTopics();
            });
            
            // Commands
            Receive<MqttBodyMessage>(msg =>
            {
                _log.Info("MqttBodyMessage", "Topic - " + msg.Topic);
                HandleReceivedMQTTMessage(msg);
            });
            Receive< RequestIdentifier> (msg =>
            {
                _log.Info("RequestIdentifier", $"Length - {msg.Content.Length}");
                PublishProvisionRequest(msg);
            });
            Receive<FinishProvision>(msg =>
            {
                _log.Info("FinishProvision", "Command Topic To Subscribe - " + msg.TopicSubscribe);
                SubscribeToCommandTopic(msg);
            });
            Receive<CancelProvision>(msg =>
            {
                _log.Info("CancelProvision", "Command Topic To UnSubscribe - " + msg.TopicUnsubscribe);
                UnsubscribeToCommandTopic(msg);
            });
            Receive<ModifyCommand>(msg =>
            {
                _log.Info("ModifyCommand", $"{msg.Operations.Length} Modify Commands");
                PublishModifications(msg);
            });
        }

        /// <summary>
        /// Both requests are published to the "MQTT" mediator topic, each with a one-element topic
        /// array and a matching one-element byte array holding 1.
        /// </summary>
        private void SubscribeToProvisioningTopics()
        {
            var msgConnection = new MqttSelfSubscribe(new string[] { _options.ConnectionTopic }, new byte[]{1});
            var msgResponse = new MqttSelfSubscribe(new string[] { _options.ResponseTopic }, new byte[]{1});

            _mediator.Tell(new Publish("MQTT", msgConnection));
            _mediator.Tell(new Publish("MQTT", msgResponse));
        }

        private void UnsubscribeFromProvisioningTopics()
        {
            var msgConnection = new MqttUnsubscribe(null, new string[] { _options.ConnectionTopic });
            var msgResponse = new MqttUnsubscribe(null, new string[] { _options.ResponseTopic });

            _mediator.Tell(new Publish("MQTT", msgConnection));
            _mediator.Tell(new Publish("MQTT", msgResponse));
            
            // Besides dropping the two topics, a disconnect is announced to the cluster as
            // ConnectionLost on a topic named after that type.
            _mediator.Tell(new Publish(nameof(ConnectionLost), new ConnectionLost()));
        }

        private void HandleReceivedMQTTMessage(MqttBodyMessage msg)
        {
            // Because && binds tighter than ||, a message is dropped if its topic matches neither
            // configured topic or its body is empty; for example, an empty body on ConnectionTopic
            // is dropped, and so is a non-empty body on CommandTopic.
            if (!msg.Topic.Equals(_options.ConnectionTopic) &&
                !msg.Topic.Equals(_options.ResponseTopic) ||
                msg.Body.Length == 0)
            {
                _log.Debug("MQTT message is not for me");
                return;
            }
            
            // If ConnectionTopic and ResponseTopic hold the same string, this branch wins and no
            // Provisioned is published.
            if (msg.Topic.Equals(_options.ConnectionTopic))
            {
                _log.Debug("Edge Connection");
                var connectionUpdated = new ConnectionUpdated(msg.Body);
                _mediator.Tell(new Publish(nameof(ConnectionUpdated), connectionUpdated));
            }
            else if (msg.Topic.Equals(_options.ResponseTopic))
            {
                _log.Debug("Edge Response");
                // The command and event topics from the options travel with the raw body, so
                // receivers of Provisioned get them together with the response.
                var provisioned = new Provisioned(msg.Body, _options.CommandTopic, _options.EventTopic);
                _mediator.Tell(new Publish(nameof(Provisioned), provisioned));
            }
        }

        private void PublishProvisionRequest(RequestIdentifier msg)
        {
            // The identifier content is published unchanged to RequestTopic, with the same 1 and
            // false arguments the mapper uses for its publishes.
            var mqttMessage = new MqttPublish(_options.RequestTopic, msg.Content, 1, false);
            _mediator.Tell(new Publish("MQTT", mqttMessage));
        }

        private void SubscribeToCommandTopic(FinishProvision msg)
        {
            // Null or empty topics are rejected with a warning, and nothing is sent to "MQTT".
            if (msg.TopicSubscribe.IsNullOrEmpty())
            {
                _log.Warning("Topic to subscribe is empty or invalid.");
                return;
            }
            
            var mqttMsgSubscription = new MqttSelfSubscribe(new string[] { msg.TopicSubscribe }, new byte[]{1});
            _mediator.Tell(new Publish("MQTT", mqttMsgSubscription));

            _log.Debug("MqttBelraRoMapActor (Debug): Provision Finish.");
            _log.Info(
                "MqttBelraRoMapActor (Info): ====================================================================================================================================================== PROVISION FINISH ");
        }
        
        private void UnsubscribeToCommandTopic(CancelProvision msg)
        {
            // Same guard as the subscribe path, written with string.IsNullOrEmpty; the first
            // MqttUnsubscribe argument is left null, as in the disconnect path.
            if (string.IsNullOrEmpty(msg.TopicUnsubscribe))
            {
                _log.Warning("Topic to unsubscribe is empty or invalid.");
                return;
            }

            var mqttMsgUnsubscription = new MqttUnsubscribe(null, new string[] { msg.TopicUnsubscribe });
                _mediator.Tell(new Publish("MQTT", mqttMsgUnsubscription));
        }

        private void PublishModifications(ModifyCommand msg)
        {
            // Each operation is mapped on its own: a failed mapping is logged and skipped while
            // the rest are still published, and an empty Operations array publishes nothing but
            // still logs the debug line.
            foreach (var operationDetails in msg.Operations)
            {
                Result<MqttPublish, Exception> result = _mqttBelraRoMap.MapInfoToMqtt(operationDetails);
                if (result.IsError)
                {
                    _log.Error("Update Content invalid: " + result.Error.Message);
                }
                else
                {
                    _mediator.Tell(new Publish("MQTT", result.Ok));
                }
            }
            
            _log.Debug("Updates Published.");
        }
    }
}
