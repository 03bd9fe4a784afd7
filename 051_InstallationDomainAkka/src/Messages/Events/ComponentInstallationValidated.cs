using System;
using InstallationDomain.Akka.DTO.Interface;

namespace InstallationDomain.Akka.Messages.Events;

/// <summary>
///     Message that represents transformed an element.
/// </summary>
/// <seealso cref="System.IEquatable&lt;InstallationDomain.Akka.Messages.Events.ComponentInstallationValidated&gt;" />
public record ComponentInstallationValidated
{
	/// <summary>
	/// Operation may be null, as the short constructor shows. FromRegistry records where the
	/// validation came from.
	/// </summary>
	public ComponentInstallationValidated(Guid RequesterId, ValidationStatus Validation, IOperationDetails Operation, bool FromRegistry)
	{
		this.RequesterId = RequesterId;
		this.Validation = Validation;
		this.Operation = Operation;
		this.FromRegistry = FromRegistry;
	}

	/// <summary>
	/// Short form for validations without operation details: Operation is null and FromRegistry is
	/// true. Handlers reading Operation must therefore allow null.
	/// </summary>
	public ComponentInstallationValidated(Guid requesterId, ValidationStatus validation) : this(requesterId, validation, null, true) { }

	/// <summary>
	///     Gets the requester identifier.
	/// </summary>
	public Guid RequesterId { get; init; }

	/// <summary>
	///     Gets the validation status.
	/// </summary>
	public ValidationStatus Validation { get; init; }

	/// <summary>
	///     Gets the operation details.
	/// </summary>
	public IOperationDetails Operation { get; init; }

	/// <summary>
	///     Gets whether the validation came from the registry.
	/// </summary>
	public bool FromRegistry { get; init; }

	/// <summary>
	/// Out order matches constructor order, so positional patterns line up with the full
	/// constructor.
	/// </summary>
	public void Deconstruct(out Guid RequesterId, out ValidationStatus Validation, out IOperationDetails Operation, out bool FromRegistry)
	{
		RequesterId = this.RequesterId;
		Validation = this.Validation;
		Operation = this.Operation;
		FromRegistry = this.FromRegistry;
	}
}
