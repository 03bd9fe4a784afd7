using System;

namespace InstallationDomain.Akka.Messages.Queries;

/// <summary>
///     Query message that maps installed components.
/// </summary>
/// <seealso cref="System.IEquatable&lt;InstallationDomain.Akka.Messages.Queries.MapComponentsInstalled&gt;" />
public record MapComponentsInstalled
{
    public static readonly string Topic = nameof(MapComponentsInstalled);

	

	public MapComponentsInstalled
	(Guid RequestorId)
	{
		this.RequestorId = RequestorId;
	}

	/// <summary>
	/// Generates a fresh RequestorId so each query has its own id for matching the reply.
	/// </summary>
	public MapComponentsInstalled() : this(Guid.NewGuid()){}

	/// <summary>
	///     Gets the requestor identifier.
	/// </summary>
	public Guid RequestorId { get; init; }

	/// <summary>
	/// Allows positional deconstruction: var (id) = msg.
	/// </summary>
	public void Deconstruct(out Guid RequestorId)
	{
		RequestorId = this.RequestorId;
	}
}
