using System;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.DependencyInjection;
using Ixdalin.Foundation.Akka.LogHandler;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.Actors
{
    /// <summary>
    /// Worker actor to map package display info values.
    /// </summary>
    public class PackageDisplayInfoMapActor : ReceiveActor
    {
        /// <summary>
        /// The actor name.
        /// </summary>
        public const string Name = nameof(PackageDisplayInfoMapActor);

        /// <summary>
        /// Logger instance.
        /// </summary>
        private readonly ILogging _log;

        /// <summary>
        /// Service which performs the package display info mapping.
        /// </summary>
        private readonly IPackageDisplayInfoService _packageDisplayInfoService;

        /// <summary>
        /// Gets the <see cref="PackageDisplayInfoMapActor"/> properties.
        /// </summary>
        /// <returns>the <see cref="PackageDisplayInfoMapActor"/> properties.</returns>
        public static Props CreateProps(
            IPackageDisplayInfoService packageDisplayInfoService)
        {
            return Props.Create(() => new PackageDisplayInfoMapActor(packageDisplayInfoService));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageDisplayInfoMapActor"/> class.
        /// </summary>
        public PackageDisplayInfoMapActor(
            IPackageDisplayInfoService packageDísplayInfoService)
        {
            _packageDisplayInfoService = packageDísplayInfoService.ThrowIfNull();
            _log = new Logging(Name, Context.GetLogger());
            Become(Ready);
        }

        /// <inheritdoc/>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandled");
        }

        /// <inheritdoc/>
        protected override void PreStart()
        {
            _log.Debug("started.");
        }

        /// <inheritdoc/>
        protected override void PostStop()
        {
            _log.Debug("stopped.");
        }

        /// <inheritdoc/>
        protected override void PreRestart(Exception cause, object message)
        {
            // Under the parent's default supervision, an exception from the mapping service
            // restarts this actor and lands here with the failed message. The failure goes out as
            // a normal PackageDisplayInfoMapped carrying cause.Message, so it follows the same
            // path as a successful result.
            if (message is MapPackageDisplayInfo mapPackageDisplayInfo)
            {
                Sender.Tell(
                    new PackageDisplayInfoMapped(
                        mapPackageDisplayInfo.RequestorId,
                        new MapPackageDisplayInfoFailed(cause.Message)));
            }

            // Base PreRestart then stops any children and calls PostStop.
            base.PreRestart(cause, message);
        }

        /// <summary>
        /// State 'ready'. In this state the actor reacts to messages.
        /// </summary>
        private void Ready()
        {
            Receive<MapPackageDisplayInfo>(
                msg =>
                {
                    // The result goes back to Sender with the same RequestorId, which the parent
                    // uses to find the waiting requestor.
                    var result = _packageDisplayInfoService.MapPackageDisplayInfoValues(msg.Content);
                    Sender.Tell(
                        new PackageDisplayInfoMapped(msg.RequestorId, result));
                });
        }
    }
}
