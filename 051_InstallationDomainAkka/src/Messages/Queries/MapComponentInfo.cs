using System;

namespace InstallationDomain.Akka.Messages.Queries;

/// <summary>
///     Query message that represents a mapping of component info.
/// </summary>
/// <seealso cref="System.IEquatable&lt;InstallationDomain.Akka.Messages.Queries.MapComponentInfo&gt;"/>
public record MapComponentInfo
{
    public static readonly string Topic = nameof(MapComponentInfo);

    /// <summary>
    /// ComponentName is stored as given, and null is not rejected here.
    /// </summary>
    public MapComponentInfo(Guid RequestorId, string ComponentName)
	{
		this.RequestorId = RequestorId;
		this.ComponentName = ComponentName;
	}

	/// <summary>
	/// Each call gets a new Guid, so the reply can only be matched through this message's
	/// RequestorId.
	/// </summary>
	public MapComponentInfo(string ComponentName) : this(Guid.NewGuid(), ComponentName){}

	/// <summary>
	///     Gets the requestor identifier.
	/// </summary>
	public Guid RequestorId { get; init; }

	/// <summary>
	///     Gets the component name.
	/// </summary>
	public string ComponentName { get; init; }

	public void Deconstruct(out Guid RequestorId, out string ComponentName)
	{
		RequestorId = this.RequestorId;
		ComponentName = this.ComponentName;
	}
}
