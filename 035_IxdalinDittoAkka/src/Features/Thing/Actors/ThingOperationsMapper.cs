/*
 * One-shot Akka actor that maps a reboot operation message. It parses the content through
 * RebootOperation, replies to the sender with a MappedRebootOperation carrying the same
 * correlation id, and stops itself. If handling throws and the actor is restarted, PreRestart
 * replies with the exception instead and stops, so the requester gets an answer either way.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Ditto.Akka.Features.Thing.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.Thing.Messages.Events;
using Ixdalin.Ditto.Akka.Features.Thing.ValueObject;
using Ixdalin.Ditto.Akka.Extensions;

namespace Ixdalin.Ditto.Akka.Features.Thing.Actors
{
    public sealed class ThingOperationsMapper : ReceiveActor
    {
        public const string Name = nameof(ThingOperationsMapper);

        private readonly ILoggingAdapter _log;

        public ThingOperationsMapper()
        {
            _log = Context.GetLogger();

            Receive<MapRebootOperation>((msg) =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var rebootOperation = new RebootOperation(msg.Content);
                var rebootDTO = rebootOperation.CreateDTO();
                var mapped = new MappedRebootOperation(msg.CorrelationId, rebootDTO);

                Sender.Tell(mapped);
                // Stopping right after the reply means each instance handles a single message.
                Context.Stop(Self);
                return;
            });
        }

        public static Props CreateProps()
        {
            return Props.Create<ThingOperationsMapper>();
        }

        protected override void PreRestart(Exception cause, object message)
        {
            if (message is MapRebootOperation msg)
            {
                var mapped = new MappedRebootOperation(msg.CorrelationId, cause);
                Sender.Tell(mapped);
            }

            // Stopping here keeps a restarted instance from staying alive after the failed
            // request.
            Context.Stop(Self);
            base.PreRestart(cause, message);
        }
    }
}
