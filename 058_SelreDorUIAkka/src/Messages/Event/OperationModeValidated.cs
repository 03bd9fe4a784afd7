/*
 * Event record pairing an operation mode file with the outcome of validating it. The outcome is a
 * Result holding either OperationModeDetails or an Exception. The two convenience constructors
 * wrap a success or an error and chain to the primary constructor.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    using System;
    using System.IO.Abstractions;
    using global::SelreDor.UI.Akka.ValueObject;
    using Ixdalin.Foundation;

    public record OperationModeValidated
    {
        public OperationModeValidated(IFileInfo operationModeFile, Result<OperationModeDetails, Exception> info)
        {
            // Both values go through ThrowIfNull before they are stored, and the convenience
            // constructors reach this check as well.
            this.OperationModeFile = operationModeFile.ThrowIfNull();
            this.Info = info.ThrowIfNull();
        }

        public OperationModeValidated(IFileInfo operationModeFile, OperationModeDetails info) : this(operationModeFile, Result.Ok<OperationModeDetails, Exception>(info))
        {
        }

        public OperationModeValidated(IFileInfo operationModeFile, Exception error) : this(operationModeFile, Result.Error<OperationModeDetails, Exception>(error))
        {
        }

        public IFileInfo OperationModeFile { get; }

        public Result<OperationModeDetails, Exception> Info { get; }
    }
}
