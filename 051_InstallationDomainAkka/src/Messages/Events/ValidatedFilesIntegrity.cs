/*
 * Reports a requester's file integrity check, either as per-file pass/fail flags or as the
 * exception that stopped the check.
 */
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;

namespace InstallationDomain.Akka.Messages.Events
{
    public record ValidatedFilesIntegrity
    {
        public ValidatedFilesIntegrity(Guid requesterId, IEnumerable<KeyValuePair<string, bool>> validationResult)
        {
            RequesterId = requesterId;
            // Copies the pairs into a new dictionary, so later changes to the source do not show
            // here. A null sequence is rejected, and duplicate or null keys make ToDictionary
            // throw.
            var mutableResult = validationResult.ThrowIfNull(nameof(validationResult)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            ValidationResult = Result.Ok<IReadOnlyDictionary<string, bool>, Exception>(new ReadOnlyDictionary<string, bool>(mutableResult));
        }

        public ValidatedFilesIntegrity(Guid requesterId, Exception error)
        {
            RequesterId = requesterId;
            // The error side carries no per-file flags at all.
            ValidationResult = Result.Error<IReadOnlyDictionary<string, bool>, Exception>(error);
        }

        public Guid RequesterId { get; }

        public Result<IReadOnlyDictionary<string, bool>, Exception> ValidationResult { get; }
    }
}
