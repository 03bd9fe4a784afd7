using Akka.Actor;
using Akka.Event;
using DMS.Akka.Messages.Commands;
using DMS.Akka.Messages.Events;
using DMS.Akka.Messages.Queries;
using DMS.Akka.Services.Interfaces;
using Newtonsoft.Json;

namespace DMS.Akka.Actors
{
    /// <summary>
    ///     A child actor responsible for extract dms certificate info from an external dms system
    /// </summary>
    public sealed class DMSCertificateActor : ReceiveActor
    {
        private readonly Guid _id;
        private readonly IDMSService _dmsService;
        private readonly Func<IActorRefFactory, IActorRef> _httpActorMaker;
        private IActorRef _getCertificateRequester;
        private ILoggingAdapter _log = Logging.GetLogger(Context);

        /// <summary>
        ///     Constructor of the DMS Certificator Actor
        /// </summary>
        /// <param name="dmsService">The dms service</param>
        /// <param name="httpActorMaker">The HTTP actor maker</param>
        public DMSCertificateActor(IDMSService dmsService, Func<IActorRefFactory, IActorRef> httpActorMaker)
        {
            _id = Guid.NewGuid();
            _httpActorMaker = httpActorMaker;
            _dmsService = dmsService;
            // Starts in Ready, so only FetchCertificateInfo is accepted until a fetch is under
            // way.
            Become(Ready);
        }

        public static string Name => "DMSCertificateActor";

        /// <summary>
        /// This method is used to create Akka props.
        /// </summary>
        /// <param name="dmsService"> The dms service </param>
        /// <param name="httpActorMaker"> The HTTP actor maker </param>
        /// <returns> Akka Prop </returns>
        public static Props CreateProps(IDMSService dmsService, Func<IActorRefFactory, IActorRef> httpActorMaker)
        {
            return Props.Create(() => new DMSCertificateActor(dmsService, httpActorMaker));
        }

        /// <summary>
        ///     Method used to handle unhanlded messages that arrive on this Actor mailbox.
        /// </summary>
        /// <param name="message">The message to analyze.</param>
        protected override void Unhandled(object message)
        {
            this._log.Debug("Message Unhandle: " + message.GetType().Name);
        }

        /// <summary>
        ///     Method used to handle Custom Restart Logic
        /// </summary>
        /// <param name="reason">The reason of the restart event.</param>
        /// <param name="message">The message the actor was processing prior to the failure.</param>
        protected override void PreRestart(Exception reason, object message)
        {
            // This runs on the failing instance, so _getCertificateRequester still holds the
            // caller. A throw in the success handler, such as bad JSON or an empty Responses (All
            // is true, then First throws), still gets a failure reply here.
            if (message is HttpRequestSequenceExecuted msg)
            {
                this._log.Warning($"GET: Result not recognized => {reason}");

                _getCertificateRequester.Tell(new CertificateInfoResult(msg.RequesterId, reason));
            }
        }

        /// <summary>
        /// Ready state of the Certificate Actor
        /// </summary>
        private void Ready()
        {
            Receive<FetchCertificateInfo>
            (
              msg =>
                {
                    // Ask for Dms Certificate data to an External DMS
                    Become(GettingCertificateData);
                    var requests = _dmsService.GetCertificateRequests();

                    // Sender is saved now because the result arrives later from the HTTP child,
                    // not from the caller.
                    _getCertificateRequester = Sender;
                    // A new HTTP child is made per fetch and stopped when it replies. A fetch
                    // arriving before then is unhandled and only logged.
                    _httpActorMaker(Context).Tell(new HttpRequestSequence(msg.RequestorId, requests));
                }
            );
        }


        /// <summary>
        /// Receive Success and Failures of the Http Actor requests.
        /// </summary>
        private void GettingCertificateData()
        {
            // Handling error case
            Receive<HttpRequestSequenceExecuted>(
              msg => msg.Responses.Any(message => message.IsError), 
              msg =>
                {
                _log.Debug("Http certificate request failed.");
                Become(Ready);
                // Sender here is the HTTP child that replied.
                Context.Stop(Sender);
                _getCertificateRequester.Tell(new CertificateInfoResult(msg.RequesterId, new Exception("Error")));
                });

            // Handling success
            Receive<HttpRequestSequenceExecuted>(
              msg => msg.Responses.All(message => message.IsOk),
              msg => 
                {
                _log.Debug("Http certificate request successful.");
                Become(Ready);
                Context.Stop(Sender);

                // Deserialize the dms response
                var certificatePayload = JsonConvert.DeserializeObject<CertificatePayload>(
                  msg.Responses.First().Ok.Response,
                  new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });

                // Convert it to our data
                var certificateData = CertificatePayloadConverter.ConvertTo(certificatePayload);
                _log.Debug($"Received certificate payload: {certificateData}");

                // Tell to our requestor that the operation completed successfully
                _getCertificateRequester.Tell(new CertificateInfoResult(msg.RequesterId, certificateData));
                });
        }
    }
}
