/*
 * Checks a file against an expected SHA-256 hex string by streaming it to the security manager
 * actor, then replies to the sender with a FileHashValidated event carrying the result. An empty
 * expected hash gets an immediate invalid reply, and the file is never opened. If handling a
 * ValidateFileHash throws, the restart hook logs the error and replies invalid for that message,
 * so the requester gets an answer.
 */
using Akka.Actor;
using Akka.Event;
using Akka.Hosting;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Hashing.Messages.Commands;
using SelreDor.Security.Akka.Actors;
using SelreDor.Security.Akka.Actors.Contracts;
using static SelreDor.Security.Akka.Features.Hash.Enums;

namespace InstallationDomain.Akka.Features.Hashing.Actors;

public sealed class FileHashValidator : ReceiveActor
{
    public const string NAME = nameof(FileHashValidator);
    private readonly ILoggingAdapter _log = Context.GetLogger();
    private readonly IActorRef _sercurityManager;


    public FileHashValidator(IRequiredActor<ISecurityManager> sercurityManager)
    {
        // Blocks the constructor until the security manager reference resolves, because the
        // handler's Ask needs it.
        _sercurityManager = sercurityManager.GetAsync().GetAwaiter().GetResult();

        ReceiveAsync<ValidateFileHash>(async msg =>
        {
            // A null or empty expected hash cannot match, so the file is not read.
            if (string.IsNullOrEmpty(msg.SHA256))
            {
                var invalid = new Messages.Events.FileHashValidated(msg.CorrelationId, false, msg.FullFilePath);
                Sender.Tell(invalid);
                return;
            }

            //open a file stream
            using var stream = new FileStream(msg.FullFilePath, FileMode.Open, FileAccess.Read);

            //create command
            var validationRequest = ValidateHashCommandStream.Create(msg.CorrelationId, stream, msg.SHA256, System.Security.Cryptography.HashAlgorithmName.SHA256, HashEncode.HEX);

            //send this stuff off
            var result = await _sercurityManager.Ask<HashValidatedEvent>(validationRequest, TimeSpan.FromSeconds(300));

            //tell the sender the results
            Sender.Tell(new Messages.Events.FileHashValidated(msg.CorrelationId, result.Success, msg.FullFilePath));
        });
    }


    public override void AroundPreRestart(Exception? cause, object? message)
    {
        // Any other failing message is only logged, with no reply.
        if (message is not ValidateFileHash validateFileHash)
        {
            //Log
            _log.Error(cause, "Error on {0} with message {1}", NAME, message!);

            //Finish
            return;
        }

        //Log
        _log.ReceiveMessageError(cause, NAME, validateFileHash);

        //reply
        Sender.Tell(new Messages.Events.FileHashValidated(validateFileHash.CorrelationId, false, validateFileHash.FullFilePath));

        //Finish
        return;
    }
}
