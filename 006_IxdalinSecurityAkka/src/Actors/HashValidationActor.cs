/*
 * Checks a byte payload against an expected hash inside an Akka actor. The Ready state handles
 * ValidateHash by getting a hash service for the requested algorithm from the factory, then
 * replies to the sender with HashValidated, which carries the same RequesterId. If handling
 * throws, the restart hook still answers with a false result.
 */
using System;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Security.Akka.Messages.Commands;
using Ixdalin.Security.Akka.Messages.Events;
using Ixdalin.Security.Hash;
using Ixdalin.Security.Hash.Services.Contract;

namespace Ixdalin.Security.Akka.Actors
{
    public class HashValidationActor : ReceiveActor
    {
        public const string Name = "HashValidationActor";
        private readonly IHashServiceFactory _hashServiceFactory;
        readonly Logging _log;

        public HashValidationActor(IHashServiceFactory hashServiceFactory)
        {
            this._hashServiceFactory = hashServiceFactory;
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            // Registers the Ready handlers during construction. Without this the actor would
            // receive nothing, and every message would fall through to Unhandled.
            Become(Ready);
        }

        public static Props CreateProps(IHashServiceFactory hashServiceFactory)
        {
            return Props.Create<HashValidationActor>(hashServiceFactory);
        }

        /// <summary>
        /// Logs the message type name at debug level and does not call the base handler.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandled");
        }

        protected override void PreRestart(Exception reason, object? message)
        {
            // The failing message is treated as a ValidateHash so that its RequesterId can be
            // echoed in the false reply.
            ValidateHash msg = (ValidateHash)message;
            Sender.Tell(new HashValidated(msg.RequesterId, false));
            base.PreRestart(reason, message);
        }

        #region states

        void Ready()
        {
            Receive<ValidateHash>(msg =>
            {
                _log.Info("ValidateHash", $"RequesterId: {msg.RequesterId} - Hash: {msg.Hash} - HashAlgorithm: {msg.Algorithm} - HashType: {msg.Type}");
                HandleValidateHash(msg);
            });
        }
        #endregion


        #region private method
        void HandleValidateHash(ValidateHash msg)
        {
            IHashService hashService = _hashServiceFactory.CreateHashService(msg.Algorithm);
            // The hex digest is computed only for the log line below. The verdict comes from
            // IsHashValid, which is given the expected hash together with its own encoding.
            string computedHash = hashService.ComputeHash(msg.Content, HashEncode.HEX);

            _log.Info($"HASH Computed: {computedHash}");
            bool isValid = hashService.IsHashValid(msg.Hash, msg.Type, msg.Content);
            Sender.Tell(new HashValidated(msg.RequesterId, isValid));
        }
        #endregion
    }
}
