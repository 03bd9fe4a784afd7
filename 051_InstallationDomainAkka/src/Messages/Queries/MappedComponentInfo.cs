using System;
using Ixdalin.Foundation;
using InstallationDomain.Akka.DTO.Interface;

namespace InstallationDomain.Akka.Messages.Queries;

/// <summary>
///     Query message component version update.
/// </summary>
/// <seealso cref="System.IEquatable&lt;InstallationDomain.Akka.Messages.Queries.MappedComponentInfo&gt;" />
public record MappedComponentInfo
{
    public static readonly string Topic = nameof(MappedComponentInfo);

	

	/// <summary>
	/// Info holds either the mapped component or the exception that stopped the mapping.
	/// RequestorId matches it to its query.
	/// </summary>
	public MappedComponentInfo(Guid requestorId, Result<IComponentElement, Exception> info)
	{
		RequestorId = requestorId;
		Info = info;
	}

	/// <summary>
	/// Success shorthand that wraps app in Result.Ok.
	/// </summary>
	public MappedComponentInfo(Guid requestorId, IComponentElement app)
		: this(requestorId, Result.Ok(app)) { }

	/// <summary>
	/// Failure shorthand that stores ex as the error case of the Result.
	/// </summary>
	public MappedComponentInfo(Guid requestorId, Exception ex)
		: this(requestorId, Result.Error<IComponentElement>(ex)) { }

	/// <summary>
	///     Gets the requestor identifier.
	/// </summary>
	/// <value>
	///     The requestor identifier.
	/// </value>
	public Guid RequestorId {	        get; }

	/// <summary>
	///     Gets the information.
	/// </summary>
	/// <value>
	///     The information.
	/// </value>
	public Result<IComponentElement, Exception> Info {	        get; }
}
