using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation.Collections.Generic;
using DMS.Akka.Messages.Commands;
using DMS.Akka.Messages.Events;
using DMS.Akka.Services.Interfaces;

namespace DMS.Akka.Actors
{
    /// <summary>
    /// A child actor that runs one DMSCommandSequence against the DMS: each command's requests go,
    /// in command order, to a new HTTP child, followed by one sync signal. A request that fails or
    /// gets an unexpected status code is logged and the next command still runs. When all are done
    /// it tells DMSCommandSequenceExecuted to whoever sent the sequence.
    /// </summary>
    public sealed class DMSProcessActor : ReceiveActor
    {
        private readonly IDMSService _dmsService;
        private readonly Func<IActorRefFactory, IActorRef> _httpActorMaker;
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        private readonly Queue<IEnumerable<HttpRequest>> _pendingRequests = new();
        private Guid _requesterId;
        private IActorRef _sender;

        public DMSProcessActor(IDMSService dmsService, Func<IActorRefFactory, IActorRef> httpActorMaker)
        {
            _dmsService = dmsService;
            _httpActorMaker = httpActorMaker;
            Become(Ready);
        }

        public static string Name => "DMSProcessActor";

        public static Props CreateProps(IDMSService dmsService, Func<IActorRefFactory, IActorRef> httpActorMaker)
        {
            return Props.Create(() => new DMSProcessActor(dmsService, httpActorMaker));
        }

        protected override void Unhandled(object message)
        {
            _log.Debug("Message Unhandled: " + message.GetType().Name);
        }

        private void Ready()
        {
            Receive<DMSCommandSequence>(msg =>
            {
                _log.Info($"Received DMS Command Sequence - {msg.Messages.Count()} Commands");
                _sender = Sender;
                _requesterId = msg.RequesterId;

                // The DMS is told to sync once the camera commands have run.
                var commands = msg.Messages.Any()
                    ? msg.Messages.Append(new DMSCommand(msg.RequesterId, DMSCommandType.SyncSignal))
                    : msg.Messages;
                _dmsService.MapHttpRequestSequence(msg.DMSInfo, commands, new Dictionary<string, string>())
                    .ForEach(requests => _pendingRequests.Enqueue(requests));

                Become(Executing);
                ExecuteNext();
            });
        }

        private void Executing()
        {
            Receive<HttpRequestSequenceExecuted>(msg =>
            {
                Context.Stop(Sender);

                foreach (var response in msg.Responses)
                {
                    if (response.IsError)
                    {
                        _log.Warning($"Http Request Failed - {response.Error}");
                    }
                    else if (!_dmsService.IsHttpCodeExpected(response.Ok).Valid)
                    {
                        _log.Error($"Response Status Code Not Expected - {response.Ok}");
                    }
                }

                ExecuteNext();
            });
        }

        private void ExecuteNext()
        {
            while (_pendingRequests.Count > 0)
            {
                var requests = _pendingRequests.Dequeue();
                if (requests.Any())
                {
                    _httpActorMaker(Context).Tell(new HttpRequestSequence(_requesterId, requests));
                    return;
                }
            }

            Become(Ready);
            _sender.Tell(new DMSCommandSequenceExecuted(_requesterId));
        }
    }
}
