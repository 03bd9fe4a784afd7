/*
 * Single-use actor that turns one hardware-details event into a UI notification and then stops
 * itself. The constructor checks the hardware hub helper for null, sets up logging and switches to
 * Ready. There, two handlers for the same message type are told apart by whether the Result is a
 * success or an error. Either handler sends a PoisonPill to the actor itself after notifying, so
 * one answer ends the actor's life.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Domain.DTOs;
using SelreDor.UI.Domain.Enumerations;
using SelreDor.UI.SignalR.Hardware;
using Logging = Ixdalin.Foundation.Akka.LogHandler.Logging;

namespace SelreDor.UI.Akka.Notification.Actors
{
    public class SystemHardwareNotifyActor : ReceiveActor
    {
        public const string NAME = "SystemHardwareNotifyActor";
        #region Private fields

        private readonly ILogging _log;
        private readonly HardwareHubHelper _hubHelper;

        #endregion

        public SystemHardwareNotifyActor(HardwareHubHelper hubHelper)
        {
            this._hubHelper = hubHelper.ThrowIfNull(nameof(hubHelper));
            _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
            this.Become(this.Ready);
        }

        public static Props CreateProps(HardwareHubHelper hubHelper)
        {
            return Props.Create<SystemHardwareNotifyActor>(hubHelper);
        }

        /// <summary>
        /// Because the base is not called, a message matching neither predicate is only logged
        /// here.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, $"Message Unhandle");
        }

        protected override void PreStart()
        {
            _log.Debug("Started.");
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            base.PostStop();
        }

        private void Ready()
        {
            // Handlers are tried in the order they were registered, and the predicate picks one.
            // On success, Hostname, SerialNumber, FamilyName, CTN and ChassisType are copied into
            // a HardwareDetails for the hub.
            this.Receive<DipHardwareDetailsAvailable>(msg => msg.Details.IsOk, msg =>
                                                                               {
                                                                                   _log.Info(nameof(DipHardwareDetailsAvailable), "Dip Hardware Details");

                                                                                   var dipHardwareDetails = msg.Details.Ok;
                                                                                   var hardwareDetails = new HardwareDetails(dipHardwareDetails.Hostname, dipHardwareDetails.SerialNumber, dipHardwareDetails.FamilyName, dipHardwareDetails.CTN, dipHardwareDetails.ChassisType);
                                                                                   this._hubHelper.HardwareDetailsReceivedAsync(hardwareDetails);
                                                                                   // The PoisonPill joins the back of the mailbox, so
                                                                                   // messages already queued are still handled before
                                                                                   // the actor stops; anything sent after that goes to
                                                                                   // dead letters.
                                                                                   Self.Tell(PoisonPill.Instance);
                                                                               });

            // On error the exception is neither included in the log nor forwarded; the UI is told
            // only CommunicationError.RequestFailure.
            this.Receive<DipHardwareDetailsAvailable>(msg => msg.Details.IsError, msg =>
                                                                                  {
                                                                                      _log.Error(nameof(DipHardwareDetailsAvailable), "Dip Hardware Details");

                                                                                      this._hubHelper.HardwareDetailsErrorReceivedAsync(CommunicationError.RequestFailure);
                                                                                      Self.Tell(PoisonPill.Instance);
                                                                                  });
        }
    }
}
