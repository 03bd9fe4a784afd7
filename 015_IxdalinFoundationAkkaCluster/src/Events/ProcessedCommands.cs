/*
 * Holds the outcome of processing a command, which is either a success value or an error. The
 * static factories choose the constructor from the type arguments; the single-type overloads fix
 * the error type to Exception. A derived form adds an Id that cannot be null.
 */
using System;
using Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.Foundation.Akka.Cluster.Events
{
    public static class ProcessedCommand
    {
        public static ProcessResult<TOk, Exception> Error<TOk>(Exception error) => new ProcessResult<TOk, Exception>(error);
        public static ProcessResult<TOk, Exception> Ok<TOk>(TOk ok) => new ProcessResult<TOk, Exception>(ok);

        public static ProcessResult<TOk, TError> Error<TOk, TError>(TError error) => new ProcessResult<TOk, TError>(error);
        public static ProcessResult<TOk, TError> Ok<TOk, TError>(TOk ok) => new ProcessResult<TOk, TError>(ok);

        public static ProcessResult<TId, TOk, TError> Error<TId, TOk, TError>(TId id, TError error) => new ProcessResult<TId, TOk, TError>(id, error);
        public static ProcessResult<TId, TOk, TError> Ok<TId, TOk, TError>(TId id, TOk ok) => new ProcessResult<TId, TOk, TError>(id, ok);
    }

    public class ProcessResult<TOk, TError> : IResult<TOk, TError>, IBooleanResult<TError>
    {
        private readonly Opt<TOk> _ok;
        private readonly TError _error;

        /// <summary>
        /// A success result stores its value in an Opt, and Error stays at the default for TError.
        /// </summary>
        public ProcessResult(TOk ok)
        {
            if (ok == null) throw new ArgumentNullException(nameof(ok));
            _ok = Opt.Some<TOk>(ok);
        }
        /// <summary>
        /// An error result never assigns _ok, so Ok returns _ok's default value.
        /// </summary>
        public ProcessResult(TError error)
        {
            if (error == null) throw new ArgumentNullException(nameof(error));
            _error = error;
        }

        public TOk Ok => _ok.ValueOrDefault();
        public TError Error => _error;
        /// <summary>
        /// IsError is derived from _ok alone and does not check whether _error is set.
        /// </summary>
        public bool IsError => _ok.IsNone;
    }

    public class ProcessResult<TId, TOk, TError>   : ProcessResult<TOk, TError>
    {
        /// <summary>
        /// Both constructors run the base null check on the payload first and then reject a null
        /// Id.
        /// </summary>
        public ProcessResult(TId id, TOk ok) : base(ok) { Id = id.ThrowIfNull(nameof(id)); }
        public ProcessResult(TId id, TError error) : base(error) { Id = id.ThrowIfNull(nameof(id)); }

        public TId Id { get; }
    }

    public record ProcessedCommands;
}
