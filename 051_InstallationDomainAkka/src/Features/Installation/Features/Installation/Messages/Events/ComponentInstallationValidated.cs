using System;
using System.Text;

using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Installation.Features.Installation.Messages.Events;

/// <summary>
/// Validation result for one component, published under TOPIC. Record value equality also compares
/// the private backing fields.
/// </summary>
public record ComponentInstallationValidated
: MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = nameof(ComponentInstallationValidated);

    private readonly ValidationStatus _validation;
    private readonly OperationDetails _operation;
    private readonly bool _fromRegistry;

    /// <summary>
    /// validation is required; operation may be null.
    /// </summary>
    public ComponentInstallationValidated(Guid correlationId, ValidationStatus validation, OperationDetails operation, bool fromRegistry)
    : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(validation, nameof(validation));

        _validation = validation;
        _operation = operation;
        _fromRegistry = fromRegistry;
    }

    /// <summary>
    /// Registry-based form: Operation is null and FromRegistry is true. requesterId becomes the
    /// correlation id.
    /// </summary>
    public ComponentInstallationValidated(Guid requesterId, ValidationStatus validation) : this(requesterId, validation, null, true)
    { }

    /// <summary>
    /// Summary of the installed component
    /// </summary>
    public ValidationStatus Validation
    {
        get
        {
            return _validation;
        }
    }

    /// <summary>
    /// Details about the last operation the component was tested after (if installation was successfull)
    /// </summary>
    public OperationDetails Operation
    {
        get
        {
            return _operation;
        }
    }

    /// <summary>
    /// Indicates if the validation event is based on DB data or on operation based data. If false it is based on operation, else it is based on registry values
    /// </summary>
    public bool FromRegistry
    {
        get
        {
            return _fromRegistry;
        }
    }

    /// <summary>
    /// Produces "ComponentInstallationValidated { members }". PrintMembers always returns true, so
    /// a space always comes before the closing brace.
    /// </summary>
    public override string ToString()
    {
        StringBuilder stringBuilder = new();
        _ = stringBuilder.Append($"{nameof(ComponentInstallationValidated)}");
        _ = stringBuilder.Append($" {{ ");
        if (PrintMembers(stringBuilder))
        {
            _ = stringBuilder.Append($" ");
        }
        stringBuilder.Append('}');

        return stringBuilder.ToString();
    }

    protected override bool PrintMembers(System.Text.StringBuilder builder)
    {
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }
        // A null Operation appends nothing, which gives "Operation = , ". Validation.ToString() is
        // called directly because the constructor rejects a null validation.
        builder.Append("Validation = "); builder.Append(Validation.ToString()); builder.Append(", "); builder.Append("Operation = "); builder.Append(Operation); builder.Append(", "); builder.Append("FromRegistry = "); builder.Append(FromRegistry.ToString());
        return true;
    }
}
