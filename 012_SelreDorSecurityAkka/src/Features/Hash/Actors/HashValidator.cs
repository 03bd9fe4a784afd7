/*
 * Validates a hash against content supplied either as a byte array or as a stream. Each
 * ValidateHash message picks a hash service for its algorithm from the service provider and
 * computes the content's hash in the requested encoding. It compares that with the expected value
 * and replies to the sender with a HashValidated carrying the correlation id and the result. If
 * handling throws and the actor restarts, the sender still receives a negative reply.
 */
using Akka.Actor;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.Security.Akka.Actors;
using SelreDor.Security.Akka.Extensions;
using SelreDor.Security.Akka.Features.Hash.Services.Contracts;
using SelreDor.Security.Akka.Messages.Contracts;
using System.Security.Cryptography;

namespace SelreDor.Security.Akka.Features.Hash.Actors
{
    internal class HashValidator : ReceiveActor
    {
        /// <summary>
        /// Used both as the actor name at creation and as the receiver name in log entries.
        /// </summary>
        internal const string Name = nameof(HashValidator);

        private readonly IServiceProvider _serviceProvider;
        private readonly ILoggingAdapter _log;

        public HashValidator(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _log = Context.GetLogger();

            // Stream content is checked first: a message with a non-empty stream is handled here
            // even if it also has bytes, and the byte handler below only sees messages this
            // predicate rejects. A message with neither a non-empty stream nor non-empty bytes
            // matches no handler and gets no reply.
            Receive<ValidateHash>(
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender, $"Hash: {msg.Hash} - HashAlgorithm: {msg.Algorithm} - HashType: {msg.Type}");

                    var isHashValid = HandleValidateHashStream(msg);

                    Sender.Tell(new HashValidated(msg.CorrelationId, isHashValid));
                },
                msg => msg.Stream != null && msg.Stream.Length != 0
            );

            Receive<ValidateHash>(
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender, $"Hash: {msg.Hash} - HashAlgorithm: {msg.Algorithm} - HashType: {msg.Type}");

                    var isHashValid = HandleValidateHashByte(msg);

                    Sender.Tell(new HashValidated(msg.CorrelationId, isHashValid));
                },
                msg => msg.Content != null && msg.Content.Length != 0
            );
        }

        /// <summary>
        /// Runs when a handler exception makes the supervisor restart this actor. Replying false
        /// lets an Ask caller such as SecurityManager get an answer instead of waiting for a
        /// timeout.
        /// </summary>
        protected override void PreRestart(Exception reason, object? message)
        {
            var msg = (ValidateHash)message!;
            Sender.Tell(new HashValidated(msg.CorrelationId, false));

            base.PreRestart(reason, message);
        }

        private IHashService GetHashService(ValidateHash msg)
        {
            // GetRequiredService throws when the type returned for the algorithm is not
            // registered, and that exception then takes the restart path above.
            return (IHashService)_serviceProvider.GetRequiredService(IHashService.RetrieveHashService(msg.Algorithm));
        }

        /// <summary>
        /// Both handlers compute and compare through the same service; they differ only in passing
        /// the bytes or the stream to ComputeHash.
        /// </summary>
        private bool HandleValidateHashByte(ValidateHash msg)
        {
            var hashService = GetHashService(msg);
            var hashComputed = hashService.ComputeHash(msg.Content, msg.Type);
            _log.ReceiveMessageInfo(Name, msg, Sender, $"HASH Computed: {hashComputed}");
            return hashService.IsHashValid(msg.Hash, msg.Type, hashComputed);
        }

        private bool HandleValidateHashStream(ValidateHash msg)
        {
            var hashService = GetHashService(msg);
            var hashComputed = hashService.ComputeHash(msg.Stream, msg.Type);
            _log.ReceiveMessageInfo(Name, msg, Sender, $"HASH Computed: {hashComputed}");
            return hashService.IsHashValid(msg.Hash, msg.Type, hashComputed);
        }

        /// <summary>
        /// Content and Stream are internal and set only by the overloads below. The primary
        /// constructor leaves both null, so a message built with it matches neither handler.
        /// </summary>
        internal record ValidateHash : MessageIdentifiable<Guid>
        {
            public ValidateHash(Guid CorrelationId, string Hash, HashAlgorithmName Algorithm, Enums.HashEncode Type) : base(CorrelationId)
            {
                this.Hash = Hash;
                this.Algorithm = Algorithm;
                this.Type = Type;
            }

            public string Hash { get; init; }

            public HashAlgorithmName Algorithm { get; init; }

            public Enums.HashEncode Type { get; init; }

            internal byte[]? Content { get; init; }
            internal Stream? Stream { get; init; }

            /// <summary>
            /// The short overloads default to SHA256 with BASE64 encoding.
            /// </summary>
            public ValidateHash(Guid correlationId, byte[] content, string hash)
                : this(correlationId, hash, HashAlgorithmName.SHA256, Enums.HashEncode.BASE64) => Content = content;

            public ValidateHash(Guid correlationId, byte[] content, string hash, HashAlgorithmName algorithm, Enums.HashEncode type)
                : this(correlationId, hash, algorithm, type) => Content = content;

            public ValidateHash(Guid correlationId, Stream stream, string hash)
                : this(correlationId, hash, HashAlgorithmName.SHA256, Enums.HashEncode.BASE64) => Stream = stream;

            public ValidateHash(Guid correlationId, Stream stream, string hash, HashAlgorithmName algorithm, Enums.HashEncode type)
                : this(correlationId, hash, algorithm, type) => Stream = stream;

            /// <summary>
            /// Deconstructs only the public properties, leaving out the content.
            /// </summary>
            public void Deconstruct(out Guid CorrelationId, out string Hash, out HashAlgorithmName Algorithm, out Enums.HashEncode Type)
            {
                CorrelationId = this.CorrelationId;
                Hash = this.Hash;
                Algorithm = this.Algorithm;
                Type = this.Type;
            }
        }

        internal record HashValidated : MessageIdentifiable<Guid>
        {
            public HashValidated(Guid CorrelationId, bool IsValid)
                : base(CorrelationId) => this.IsValid = IsValid;

            public bool IsValid { get; init; }

            /// <summary>
            /// Pairs the result with the originating command for SecurityManager, passing an empty
            /// string as the final argument.
            /// </summary>
            internal HashValidatedEvent ToEvent(ValidateHashCommandBase reference)
                => new HashValidatedEvent(CorrelationId, reference, IsValid, string.Empty);

            public void Deconstruct(out Guid CorrelationId, out bool IsValid)
            {
                CorrelationId = this.CorrelationId;
                IsValid = this.IsValid;
            }
        }
    }
}
