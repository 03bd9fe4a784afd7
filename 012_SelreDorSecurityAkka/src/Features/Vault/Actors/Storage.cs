/*
 * An abstract Akka actor that turns three callbacks from a subclass into handlers for storing,
 * retrieving and removing secrets. Each handler replies to the sender with a result record that
 * echoes the request's correlation id. When a callback returns normally, the reply carries Success
 * true and an empty message. When a callback throws and the actor is restarted, PreRestart sends
 * the reply instead, with Success false and the exception text. The nested records define this
 * request and reply protocol.
 */
using System.ComponentModel.DataAnnotations;
using Akka.Actor;
using Akka.Event;
using SelreDor.Security.Akka.Features.Vault.Actors.Contracts;
using SelreDor.Security.Akka.Messages.Contracts;

namespace SelreDor.Security.Akka.Features.Vault.Actors
{
    internal abstract class Storage : ReceiveActor, IStorage
    {
        private readonly ILoggingAdapter _log;

        /// <summary>
        /// The handlers are registered in the constructor, so a subclass must pass all three
        /// callbacks through its base call, and the actor runs them one message at a time.
        /// </summary>
        protected Storage(Action<StoreSecret> HandleStoreSecret,
                          Func<RetreiveSecret, string> HandleRetreiveSecret,
                          Action<RemoveSecret> HandleRemoveSecret) : base()
        {
            _log = Context.GetLogger();

            Receive<StoreSecret>(msg =>
            {
                // The reply and the log line come only after the callback returns, so a throwing
                // callback skips both and PreRestart reports the failure.
                HandleStoreSecret(msg);
                Sender.Tell(new SecretStored(msg.CorrelationId,
                                             true,
                                             string.Empty));
                _log.Info($"Secret stored for {msg.ApplicationName}");
            });

            Receive<RetreiveSecret>(msg =>
            {
                // Whatever the callback returns is sent as the secret, with no null or empty check
                // here.
                var secret = HandleRetreiveSecret(msg);
                Sender.Tell(new SecretRetrieved(msg.CorrelationId,
                                                secret,
                                                true,
                                                string.Empty));
            });

            Receive<RemoveSecret>(msg =>
            {
                HandleRemoveSecret(msg);
                Sender.Tell(new SecretRemoved(msg.CorrelationId,
                                              true,
                                              string.Empty));
                _log.Info($"Secret removed for {msg.ApplicationName}");
            });
        }

        protected override void PreRestart(Exception reason, object message)
        {
            base.PreRestart(reason, message);
            // The message is the one that was being processed when the exception occurred; a null
            // or unrecognised message matches no case and gets no reply.
            switch (message)
            {
                case StoreSecret store:
                    Sender.Tell(new SecretStored(store.CorrelationId,
                                                 false,
                                                 reason.Message));
                    break;
                case RetreiveSecret retreive:
                    Sender.Tell(new SecretRetrieved(retreive.CorrelationId,
                                                    string.Empty,
                                                    false,
                                                    reason.Message));
                    break;
                case RemoveSecret remove:
                    Sender.Tell(new SecretRemoved(remove.CorrelationId,
                                                  false,
                                                  reason.Message));

                    break;
            }
        }

        /// <summary>
        /// The shorter constructor creates a new Guid correlation id, and the reply echoes it so
        /// the caller can match responses to requests.
        /// </summary>
        internal record StoreSecret([Required] Guid CorrelationId, string ApplicationName, string UserName, string Secret) : MessageIdentifiable<Guid>(CorrelationId)
        {
            public StoreSecret(string applicationName, string userName, string secret) :
                this(Guid.NewGuid(), applicationName, userName, secret)
            { }
        }
        internal record SecretStored(Guid CorrelationId, bool Success, string Message) : MessageIdentifiable<Guid>(CorrelationId);
        internal record RetreiveSecret([Required] Guid CorrelationId, string ApplicationName) : MessageIdentifiable<Guid>(CorrelationId)
        {
            public RetreiveSecret(string applicationName) :
                this(Guid.NewGuid(), applicationName)
            { }
        }
        /// <summary>
        /// Secret comes before Success here, unlike the other replies; a failure reply from
        /// PreRestart puts an empty string in it.
        /// </summary>
        internal record SecretRetrieved(Guid CorrelationId, string Secret, bool Success, string Message) : MessageIdentifiable<Guid>(CorrelationId);
        internal record RemoveSecret([Required] Guid CorrelationId, string ApplicationName) : MessageIdentifiable<Guid>(CorrelationId)
        {
            public RemoveSecret(string applicationName) :
                this(Guid.NewGuid(), applicationName)
            { }
        }
        internal record SecretRemoved(Guid CorrelationId, bool Success, string Message) : MessageIdentifiable<Guid>(CorrelationId);
    }
}
