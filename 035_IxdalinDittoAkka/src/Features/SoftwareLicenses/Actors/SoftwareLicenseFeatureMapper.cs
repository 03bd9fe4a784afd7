/*
 * Runs as a one-shot Akka.NET actor that turns a software-license mapping command into a Ditto
 * payload. On MapSoftwareLicenseFeature it summarizes the licenses and has the injected converter
 * wrap the JSON for the /features/SoftwareLicenses path. It then replies to the sender with a
 * MappedSoftwareLicenseFeature carrying the same correlation id and stops itself. If handling
 * throws and the actor is restarted, PreRestart sends the same event type carrying the exception
 * instead.
 */
using System;
using Akka.Actor;
using Akka.Event;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Extensions;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Messages.Events;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.ValueObject;
using Ixdalin.Ditto.Akka.Services.Contract;

namespace Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Actors
{
    public sealed class SoftwareLicenseFeatureMapper : ReceiveActor
    {
        //====================================================================================================================
        // Akka.NET Actor-System : SoftwareLicenseFeatureMapper Actor for Software Licenses mapping
        //====================================================================================================================
        public const string Name = nameof(SoftwareLicenseFeatureMapper);

        private readonly ILoggingAdapter _log;
        private readonly IDittoConverter _dittoConverter;

        public SoftwareLicenseFeatureMapper(IDittoConverter dittoConverter)
        {
            ArgumentNullException.ThrowIfNull(dittoConverter, nameof(dittoConverter));

            _dittoConverter = dittoConverter;
            _log            = Context.GetLogger();

            Receive<MapSoftwareLicenseFeature>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);
  
                var softwareFeature = new SoftwareLicensesSummary(msg.SoftwareLicenses);
                var propertyPath    = "/features/SoftwareLicenses";
                var mappedDittoJson = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command, propertyPath, softwareFeature.CreatePayload());

                var responseMsg = new MappedSoftwareLicenseFeature(msg.CorrelationId, new PayloadDetails(mappedDittoJson));
                Sender.Tell(responseMsg);

                // The actor serves a single request, and stopping here means later messages are
                // not processed by it.
                Context.Stop(Self);
            });
        }

        public static Props CreateProps(IDittoConverter dittoConverter)
        {
            return Props.Create<SoftwareLicenseFeatureMapper>(dittoConverter);
        }

        protected override void PreRestart(Exception cause, object message)
        {
            if (message is MapSoftwareLicenseFeature msg)
            {
                // The failure reply reuses the command's correlation id, so the requester can
                // match it to its request.
                var responseMsg = new MappedSoftwareLicenseFeature(msg.CorrelationId, cause);
                Sender.Tell(responseMsg);
            }

            // Stopping here keeps the actor one-shot even after a failure.
            Context.Stop(Self);
            base.PreRestart(cause, message);
        }
    }
}
