using System.IO.Abstractions;
using Ixdalin.Foundation;
using SelreDor.UI.Akka.Features.OperationMode.ValueObjects;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Events;

/// <summary>
/// Event message indicating that validation of the associated operation mode file has succeeded.
/// </summary>
internal sealed record OperationModeValidated
{
    /// <summary>
    /// Initialize a new instance of the <see cref="OperationModeValidated"/> record.
    /// </summary>
    /// <param name="operationModeFile">Reference to the out app file.</param>
    /// <param name="info">Operation Mode installation information; otherwise an exception.</param>
    public OperationModeValidated(IFileInfo operationModeFile, Result<OperationModeDetails, Exception> info)
    {
        // Both overloads chain into this constructor, so the file reference is checked whether
        // validation succeeded or failed. A receiver can always tell which file the outcome
        // belongs to.
        OperationModeFile = operationModeFile.ThrowIfNull();
        // The result itself must be present. Whether it holds details or an exception is left to
        // the receiver, which inspects Info to choose between the available and unavailable paths.
        Info = info.ThrowIfNull();
    }

    /// <summary>
    /// Constructor overload that initializes a new instance of the <see cref="OperationModeValidated"/> record.
    /// </summary>
    /// <param name="operationModeFile">Reference to the out app file.</param>
    /// <param name="info">Operation Mode installation information.</param>
    public OperationModeValidated(IFileInfo operationModeFile, OperationModeDetails info)
        : this(operationModeFile, Result.Ok<OperationModeDetails, Exception>(info))
    {
    }

    /// <summary>
    /// Constructor overload that initializes a new instance of the <see cref="OperationModeValidated"/> record.
    /// </summary>
    /// <param name="operationModeFile">Reference to the out app file.</param>
    /// <param name="error">Validation error that occurred.</param>
    public OperationModeValidated(IFileInfo operationModeFile, Exception error)
        : this(operationModeFile, Result.Error<OperationModeDetails, Exception>(error))
    {
    }

    /// <summary>
    /// Get a reference to the operation mode file that has been validated.
    /// </summary>
    public IFileInfo OperationModeFile { get; }

    /// <summary>
    /// Get the Operation Mode System Management installation information (or validation error).
    /// </summary>
    public Result<OperationModeDetails, Exception> Info { get; }
}
