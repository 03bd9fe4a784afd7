/*
 * Command result events that hold one of a success value or an error, keyed by an Id. The
 * non-generic class offers Ok and Error factories, and the two-parameter class fills the Id with a
 * new Guid. The three-parameter class validates its input and implements ICommandResult.
 */
using System;

using Ixdalin.Foundation.Messaging;

namespace Ixdalin.Foundation.Akka.Events
{
    public class ProcessedCommandEvent
    {
        public static ProcessedCommandEvent<TOk, Exception> Error<TOk>(Exception error)
        {
            // Leaves the success value at default and supplies the error.
            return new ProcessedCommandEvent<TOk, Exception>(default, error);
        }

        public static ProcessedCommandEvent<TId, TOk, TError> Error<TId, TOk, TError>(TId id, TError error)
        {
            return new ProcessedCommandEvent<TId, TOk, TError>(id, default, error);
        }

        public static ProcessedCommandEvent<TOk, Exception> Ok<TOk>(TOk ok)
        {
            return new ProcessedCommandEvent<TOk, Exception>(ok, default);
        }

        public static ProcessedCommandEvent<TId, TOk, TError> Ok<TId, TCommandId, TOk, TError>(TId id, TOk ok)
        {
            return new ProcessedCommandEvent<TId, TOk, TError>(id, ok, default);
        }
    }

    [Serializable]
    public class ProcessedCommandEvent<TOk, TError>
        : ProcessedCommandEvent<Guid, TOk, TError>
    {
        /// <summary>
        /// Each instance gets its own Guid, so two separately built events differ in Id and compare
        /// unequal.
        /// </summary>
        public ProcessedCommandEvent(TOk? ok, TError? error) 
            : base(Guid.NewGuid(), ok, error)
        {
           
        }
    }

    [Serializable]
    public class ProcessedCommandEvent<TId, TOk, TError> : ICommandResult<TId, TOk, TError>, IEquatable<ProcessedCommandEvent<TId, TOk, TError>>
    {
        private readonly TError? _error;

        private readonly Opt<TOk> _ok;

        public ProcessedCommandEvent(TId id, TOk? ok, TError? error)
        {
            // Both null throws ArgumentNullException, and both set throws ArgumentException, so
            // exactly one must be non-null.
            if (ok is null && error is null)
            {
                throw new ArgumentNullException("ok and error");
            }
            
            if (ok is not null && error is not null)
            {
                throw new ArgumentException("ok and error are disjoint");
            }

            Id = id;

            // Success is stored as an Opt, so IsError depends only on whether ok was present.
            _ok = ok is not null ? Opt.Some(ok) : Opt.None<TOk>();
            _error = error;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as ProcessedCommandEvent<TId, TOk, TError>);
        }

        public bool Equals([System.Diagnostics.CodeAnalysis.AllowNull] ProcessedCommandEvent<TId, TOk, TError> other)
        {
            if (other is null)
            {
                return false;
            }

            // Identity is the Id alone; two events with the same Id but different outcomes are
            // equal.
            return Id!.Equals(other.Id);
        }

        public TError? Error => _error;

        public override int GetHashCode() 
            => Id!.GetHashCode();

        public TId Id { get; }

        public bool IsError => _ok.IsNone;

        public TOk? Ok => _ok.ValueOrDefault();
    }
}
