using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation;
using DMS.Akka.Messages.Commands;
using DMS.Akka.Messages.Events;
using DMS.Akka.Services.Interfaces;
using Newtonsoft.Json;

namespace DMS.Akka.Actors
{
    /// <summary>
    /// Collects every DMS thing across pages. One mapping runs at a time; a MapDMSInfo that arrives
    /// meanwhile is unhandled and only logged.
    /// </summary>
    public sealed class DMSMapActor : ReceiveActor
    {
        /// <summary>
        /// Retries count from 0 and a failure retries while the count is below 3, so a run makes at
        /// most 4 attempts. The count is shared by all pages of one run.
        /// </summary>
        private const int N_MAX_RETRIES = 3;
        private readonly IDMSService _dmsService;
        private readonly Func<IActorRefFactory, IActorRef> _httpActorMaker;
        private readonly Guid _id;
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        private List<Thing>
          _allDMSThings; // Contains all Thingz retireved (from all pages) | Reset before an iteration trough pages.

        private Guid _requesterId;
        /// <summary>
        /// Per run this holds the child actor, the requests it was sent and the retry count, keyed
        /// by the run's Guid. Replies whose RequesterId has no entry are ignored.
        /// </summary>
        private IDictionary<Guid, (IActorRef, IEnumerable<HttpRequest>, int)> _httpActors;
        private IActorRef _sender;

        /// <summary>
        ///     Constructor of the DMS Map
        /// </summary>
        /// <param name="dmsService"> The dms service </param>
        /// <param name="httpActorMaker"> The Http Actor Maker</param>
        public DMSMapActor(IDMSService dmsService, Func<IActorRefFactory, IActorRef> httpActorMaker)
        {
            _dmsService = dmsService;
            _id = Guid.NewGuid();
            _httpActorMaker = httpActorMaker;
            _httpActors = new Dictionary<Guid, (IActorRef, IEnumerable<HttpRequest>, int)>();
            _allDMSThings = new List<Thing>();
            Become(Ready);
        }

        public static string Name => "DMSMapActor";

        /// <summary>
        /// Method used to create Akka Actor Prop
        /// </summary>
        /// <param name="dmsService"> The dms service </param>
        /// <param name="httpActorMaker"> The Http Actor Maker</param>
        /// <returns> Akka Actor Prop </returns>
        public static Props CreateProps(IDMSService dmsService, Func<IActorRefFactory, IActorRef> httpActorMaker)
        {
            return Props.Create(() => new DMSMapActor(dmsService, httpActorMaker));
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
        ///     Method used to handle Custom Starting Logic
        /// </summary>
        protected override void PreStart()
        {
            this._log.Debug($"started: {_id}");
        }

        /// <summary>
        ///     Method used to handle Custom Stopping Logic
        /// </summary>
        protected override void PostStop()
        {
            this._log.Debug($"stopped: {_id}");
        }

        /// <summary>
        /// Supervision Policy for the Map Child Actors.
        /// </summary>
        /// <returns>The desired OneForOne Strategy</returns>
        protected override SupervisorStrategy SupervisorStrategy()
        {
            // -1 for both limits puts no cap on restarts; every exception restarts the failing
            // child.
            return new OneForOneStrategy(-1, -1,
                                         ex =>
                                             ex switch
                                             {
                                                 HttpRequestException _ => Directive.Restart,
                                                 Exception _ => Directive.Restart,
                                                 _ => Directive.Escalate
                                             },
                                         false);
        }

        /// <summary>
        /// Ready state of the Map Actor
        /// </summary>
        private void Ready()
        {
            Receive<MapDMSInfo>(msg =>
                                    {
                                        _log.Info("Received Request to Map DMS Info");
                                        HandleMapDMSInfo(msg);
                                    });
        }

        /// <summary>
        ///  Handle Success and Failures of the Http Actor requests.
        /// </summary>
        private void GettingDMSInfo()
        {
            // Matched in order: the error check must stay first so a sequence with any error never
            // reaches the success branch.
            Receive<HttpRequestSequenceExecuted>(
            msg => msg.Responses.Any(message => message.IsError),
            msg =>
                    {
                        //This means a RequestSequence failed because of errors:
                        _log.Debug("Error on API, I will retry from the beginning.");
                        HandleGetError(msg);
                    });

            Receive<HttpRequestSequenceExecuted>(
            msg => msg.Responses.All(message => message.IsOk),
            msg =>
                    {
                        _log.Debug("API Replied");
                        HandleGetOk(msg);
                    });
        }

        /// <summary>
        /// Handle MapDms event. Start asking dms api for his things.
        /// </summary>
        /// <param name="msg"> Map dms event</param>
        private void HandleMapDMSInfo(MapDMSInfo msg)
        {
                // Start the requests to retrieve thingz
                Become(GettingDMSInfo);
                // Saved because later messages come from HTTP children, so Sender cannot be used
                // for the final reply.
                _sender = Sender;
                // A new list, not Clear, so the list sent in an earlier MappedDMSInfo is not
                // reused.
                _allDMSThings = new List<Thing>();
                _requesterId = msg.RequesterId;
                // A fresh Guid keys this run in _httpActors; msg.RequesterId is kept apart and
                // echoed in the reply.
                var httpRequestSequence = BuildHttpRequestSequence(Guid.NewGuid());
                StartNewChildHttpActor(httpRequestSequence);
        }

        /// <summary>
        /// Handle Http Requests Sequence Executed failure.
        /// </summary>
        /// <param name="msg"> Http Request Sequence result</param>
        private void HandleGetError(HttpRequestSequenceExecuted msg)
        {
            if (_httpActors.TryGetValue(msg.RequesterId, out var result))
            {
                // Every attempt and page uses its own child, so the one that replied is stopped.
                Context.Stop(result.Item1);
                HandleRetry(msg, result.Item3);
            }
        }

        /// <summary>
        /// Handle Http Requests Sequence Executed success
        /// </summary>
        /// <param name="msg"> Http Request Sequence result</param>
        private void HandleGetOk(HttpRequestSequenceExecuted msg)
        {
            if (_httpActors.TryGetValue(msg.RequesterId, out var result))
            {
                Context.Stop(result.Item1);
                // Even all-Ok responses are retried when a request has no matching response or an
                // unexpected status code.
                if (!ValidateHttpResponses(result.Item2, msg.Responses))
                {
                    // If the response is not as expected, retry.
                    _log.Debug("Error on Http Request, I will retry from the beginning.");
                    HandleRetry(msg, result.Item3);
                }
                else
                {
                    // Using the Thingz api, we can analyze next pages
                    // If we have received 25 elements, there may be another page with another cursor

                    _log.Debug("New DMS Things Page received.");
                    HandleHttpResponse(msg, result.Item3);
                }
            }
        }

        /// <summary>
        /// Retry one api call to DMS
        /// </summary>
        /// <param name="msg"> The failed Http Request Sequence result</param>
        /// <param name="nRetries"> Number of retries to take in account</param>
        private void HandleRetry(HttpRequestSequenceExecuted msg, int nRetries)
        {
            if (nRetries >= N_MAX_RETRIES)
            {
                _log.Warning($"{msg.RequesterId}: Number maximum of retries reached. Give up.");
                MapFinishFailure();
            }
            else
            {
                nRetries++;
                // A retry starts again from the first page, so things already gathered would
                // otherwise be counted twice.
                _allDMSThings.Clear();
                HttpRequestSequence httpRequestSequence = BuildHttpRequestSequence(msg.RequesterId);
                RestartNewChildHttpActor(httpRequestSequence, nRetries);
            }
        }

        /// <summary>
        /// Handle a single Http Request response.
        /// </summary>
        /// <param name="msg"> The Http Request Sequence result</param>
        /// <param name="nRetries"> Number of retries to take in account</param>
        private void HandleHttpResponse(HttpRequestSequenceExecuted msg, int nRetries)
        {
            var result = msg.Responses.FirstOrDefault().Ok;
            SearchResultThings dmsResponseResults;

            try
            {
                dmsResponseResults = JsonConvert.DeserializeObject<SearchResultThings>(result.Response);
            }
            catch (Exception ee)
            {
                _log.Warning($"GET: Result not recognized => {ee}");
                // An unparsable body is treated like an empty page: the run ends as a success with
                // the pages gathered so far.
                dmsResponseResults = null;
            }

            // If this iteration doesn't find things, finishes
            if (dmsResponseResults is null || dmsResponseResults.Items is null)
            {
                MapFinishSuccess();
            }
            else
            {
                // Items are kept before deciding. A page of exactly 25 with a non-empty cursor
                // asks for the next; fewer, or no cursor, ends the run. For 60 things: pages of
                // 25, 25 and 10, three requests. For 50, a third request is still made after the
                // second full page.
                _allDMSThings.AddRange(dmsResponseResults.Items);

                // If this last iteration give 25 results, analyze next page of results
                if (!dmsResponseResults.Items.Count().Equals(25) || string.IsNullOrEmpty(dmsResponseResults.Cursor))
                {
                    MapFinishSuccess();
                }
                else
                {
                    // Ask for next 25 results
                    var httpRequestSequence = BuildHttpRequestSequence(msg.RequesterId, dmsResponseResults.Cursor);
                    // The current retry count is carried on, so the retry budget covers the whole
                    // run, not each page.
                    RestartNewChildHttpActor(httpRequestSequence, nRetries);
                }
            }
        }

        /// <summary>
        /// Build Http Requests Sequence States
        /// </summary>
        /// <param name="requesterId"> The requester id that generated the request </param>
        /// <param name="cursor"> The dms cursor pointer indicating the slice of results </param>
        /// <returns> An Http Request Sequence</returns>
        private HttpRequestSequence BuildHttpRequestSequence(Guid requesterId, string cursor = "")
        {
            // Add cursor for next DMS Things Page to be processed.
            var additionalParameters = new Dictionary<string, string>();
            // A null, empty or whitespace cursor adds no option and asks for the first page;
            // cursor "abc" becomes option "cursor(abc)".
            if (!string.IsNullOrEmpty(cursor) && !string.IsNullOrWhiteSpace(cursor))
            {
                additionalParameters = new Dictionary<string, string>
                {
                    { "option", string.Format("cursor({0})", cursor ?? "") }
                };
            }

            var httpRequest = _dmsService.GetDMSThings(additionalParameters);
            return new HttpRequestSequence(requesterId, httpRequest);
        }

        /// <summary>
        /// Create a child Actor to send Http Requests
        /// </summary>
        /// <param name="message"> The Http Request sequence to send </param>
        private void StartNewChildHttpActor(HttpRequestSequence message)
        {
            var httpActor = _httpActorMaker(Context);
            // Add throws on a duplicate key; the key is a fresh Guid per run and the map is
            // emptied when each run ends.
            _httpActors.Add(message.RequesterId, (httpActor, message.Messages, 0));
            httpActor.Tell(message);
        }

        /// <summary>
        /// Restart the Http Request Child Actors
        /// </summary>
        /// <param name="message"> The Http Request sequence to send </param>
        /// <param name="nRetriesAttempted"> The actual attempt number </param>
        private void RestartNewChildHttpActor(HttpRequestSequence message, int nRetriesAttempted)
        {
            var httpActor = _httpActorMaker(Context);
            // Overwrites this run's entry; the previous child was already stopped by the caller.
            _httpActors[message.RequesterId] = (httpActor, message.Messages, nRetriesAttempted);
            httpActor.Tell(message);
        }

        /// <summary>
        /// Validate If a http request resulted in an expected response.
        /// </summary>
        /// <param name="requests"> The Http Request sequence to send</param>
        /// <param name="responses"> The Http reponse sequence from the Http Actor</param>
        /// <returns></returns>
        private bool ValidateHttpResponses(IEnumerable<HttpRequest> requests, IEnumerable<Result<HttpResponse, HttpError>> responses)
        {
            var validated = true;

            foreach (var request in requests)
            {
                // Each request is matched to its response by RequesterId. A request with none
                // fails validation but checking continues, so every problem is logged.
                var response = responses.Where(resp => resp.Ok.RequesterId.Equals(request.RequesterId)).FirstOrDefault();
                if (!response.IsInitialized)
                {
                    _log.Error($"Response Not Found - Http Request: {request.Request.Name}, URL: {request.URL}, Body: {request.Body}");
                    validated = false;
                }
                else
                {
                    var responseCodeValidation = _dmsService.IsHttpCodeExpected(response.Ok);
                    if (!responseCodeValidation.Valid)
                    {
                        validated = false;
                        _log.Error(
                            $"Response Status Code Not Expected ({string.Join(" or ", responseCodeValidation.supportedCodes)}) - Http Request: {request.Request.Name}, StatusCode: {response.Ok.ResponseCode}, URL: {request.URL}, Body: {request.Body}");
                    }
                }
            }

            return validated;
        }

        /// <summary>
        /// Finish the Map Actions with success
        /// </summary>
        private void MapFinishSuccess()
        {
            // Reset before replying: Become(Ready) lets the next MapDMSInfo in, and late replies
            // from children are then unhandled and only logged.
            ResetActor();
            _sender.Tell(new MappedDMSInfo(_requesterId, _allDMSThings));
        }

        /// <summary>
        /// Finish the Map Actions with failure
        /// </summary>
        private void MapFinishFailure()
        {
            ResetActor();
            _sender.Tell(new MappedDMSInfo(_requesterId, new Exception("Error")));
        }

        /// <summary>
        /// Reset the Map Actor, ready to start new actions.
        /// </summary>
        private void ResetActor()
        {
            Become(Ready);
            foreach (var actor in _httpActors)
            {
                Context.Stop(actor.Value.Item1);
            }

            _httpActors = new Dictionary<Guid, (IActorRef, IEnumerable<HttpRequest>, int)>();
        }
    }
}
