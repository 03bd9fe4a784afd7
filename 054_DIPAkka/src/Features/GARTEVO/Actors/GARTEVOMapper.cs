/*
 * The actor subscribes itself to the request topic through the distributed pub-sub mediator when
 * it starts and unsubscribes when it stops. Results are published to a topic, not sent back to
 * Sender, so every subscriber of the result topic receives them. If reading or parsing throws, the
 * exception leaves the handler. Under the default supervision strategy the actor then restarts,
 * and PreRestart publishes the failure.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Util.Internal;

using DIP.Akka.Extensions;
using DIP.Akka.Features.GARTEVO.Configurations;
using DIP.Akka.Features.GARTEVO.ValueObject;

using Microsoft.Extensions.Options;

using DIP.Akka.Features.GARTEVO.Messages.Commands;
using DIP.Akka.Features.GARTEVO.Messages.Events;

namespace DIP.Akka.Features.GARTEVO.Actors;

/// <summary>
/// Reads the licence file on each MapGARTEVOLicenses request and publishes one mapped licence through
/// distributed pub-sub.
/// </summary>
public class GARTEVOMapper : ReceiveActor
{
    public const string Name = nameof(GARTEVOMapper);
    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly GARTEVOOptions _options;

    /// <summary>
    /// PreStart and PostStop both use this array, so every subscription has a matching
    /// unsubscription.
    /// </summary>
    private readonly string[] _topicsSubscribe =
        [
            MapGARTEVOLicenses.TOPIC,
        ];

    public GARTEVOMapper(IOptions<GARTEVOOptions> options)
    {
        // Reading Value runs ValidateGARTEVOOptions, so a blank licence path fails actor creation
        // here.
        ArgumentNullException.ThrowIfNull(options.Value);
        _options = options.Value;

        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        Receive<MapGARTEVOLicenses>(
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // The whole file is read again for each request, so changes to the file are seen
                // on the next message. A missing file throws here.
                var content = File.ReadAllText(_options.LicenseFilePath);
                var licenseDetails = new GARTEVOLicense(content);

                var dto = licenseDetails.CreateDTO();

                var output = new MappedGARTEVOLicenses(
                    msg.CorrelationId,
                    new[]
                    {
                        dto
                    });

                _mediator.Tell(new Publish(
                    MappedGARTEVOLicenses.TOPIC,
                    output));
            });
    }

    public static Props CreateProps(IOptions<GARTEVOOptions> options)
    {
        return Props.Create<GARTEVOMapper>(options);
    }

    protected override void PreStart()
    {
        // On a restart, base.PreRestart runs PostStop on the old instance and the new instance
        // runs PreStart, so the subscription is dropped and then renewed.
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });

        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });

        base.PostStop();
    }

    /// <summary>
    /// Only a failed MapGARTEVOLicenses gets a reply, which carries the exception under the same
    /// correlation id.
    /// </summary>
    protected override void PreRestart(Exception reason, object message)
    {
        if (message is MapGARTEVOLicenses msg)
        {
            var output = new MappedGARTEVOLicenses(msg.CorrelationId, reason);
            _mediator.Tell(new Publish(nameof(MappedGARTEVOLicenses), output));
        }

        // This is called after the failure is published because base.PreRestart stops children and
        // runs PostStop, which unsubscribes.
        base.PreRestart(reason, message);
    }
}
