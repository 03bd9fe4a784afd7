/*
 * Worker that turns a MapPackageDescription's content into a package description summary through
 * IPackageDescriptionService. It answers its sender with a PackageDescriptionMapped that carries
 * the same RequestorId. If mapping throws, PreRestart sends a failure result with the exception
 * message instead, so the requester still gets a reply it can match to its request.
 */
using Akka.Actor;
using Akka.Logger.Serilog;

using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;

using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.Actors
{
    /// <summary>
    /// Package Description Mapping Actor.
    /// </summary>
    public class PackageDescriptionMapActor : ReceiveActor
    {
        /// <summary>
        /// Name of Actor
        /// </summary>
        public const string Name = nameof(PackageDescriptionMapActor);

        private readonly ILogging _log;
        private readonly IPackageDescriptionService _packageDescriptionService;

        /// <summary>
        /// <see cref="PackageDescriptionMapActor"/> Constructor.
        /// </summary>
        /// <param name="packageDescriptionService"></param>
        public PackageDescriptionMapActor(IPackageDescriptionService packageDescriptionService)
        {
            _packageDescriptionService = packageDescriptionService.ThrowIfNull();
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            Become(Ready);
        }

        /// <summary>
        /// Create Actor Props.
        /// </summary>
        /// <param name="packageDescriptionService"></param>
        /// <returns></returns>
        public static Props CreateProps(IPackageDescriptionService packageDescriptionService)
        {
            return Props.Create<PackageDescriptionMapActor>(packageDescriptionService);
        }

        /// <summary>
        /// Unhandle logger.
        /// </summary>
        /// <param name="message">Message</param>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        /// <summary>
        /// Prestart hook
        /// </summary>
        protected override void PreStart()
        {
            _log.Debug("started.");
        }

        /// <summary>
        /// Poststop hook
        /// </summary>
        protected override void PostStop()
        {
            _log.Debug("stopped.");
        }

        /// <summary>
        /// Prerestart hook
        /// </summary>
        /// <param name="cause">Cause of Exeception</param>
        /// <param name="message">Failure message</param>
        protected override void PreRestart(System.Exception cause, object message)
        {
            // Only a crash while processing MapPackageDescription produces a reply; other failing
            // messages restart without one. The failure is wrapped in MapPackageDescriptionFailed,
            // so the reply is still a PackageDescriptionMapped and the parent's RequestorId lookup
            // still works.
            if (message is MapPackageDescription msg)
            {
                Sender.Tell(new PackageDescriptionMapped(msg.RequestorId, new MapPackageDescriptionFailed(cause.Message)));
            }

            base.PreRestart(cause, message);
        }

        private void Ready()
        {
            Receive<MapPackageDescription>(msg =>
            {
                // The service call runs synchronously in the handler, and any exception it throws
                // leads to the restart path in PreRestart.
                var packageDescriptionSummary = _packageDescriptionService.MapPackageDescriptionValues(msg.Content);
                // Echoing RequestorId lets the parent find the original requester and stop this
                // worker.
                Sender.Tell(new PackageDescriptionMapped(msg.RequestorId, packageDescriptionSummary));
            });
        }
    }
}
