using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.DTO.Interface;

namespace InstallationDomain.Akka.Messages.Queries;

/// <summary>
///     Message that represents collected components installed.
/// </summary>
/// <seealso cref="System.IEquatable&lt;InstallationDomain.Akka.Messages.Queries.ComponentsInstalledCollected&gt;" />
public record ComponentsInstalledCollected
{
	

	/// <summary>
	/// RequestorId lets the receiver match this reply to the query it answers. Components must not
	/// be null.
	/// </summary>
	public ComponentsInstalledCollected(Guid requestorId, 
                                   IEnumerable<KeyValuePair<string, IComponentDetails>> components)
                                   {
                                       RequestorId = requestorId;
                                       // ToDictionary copies the pairs, so later changes to the
                                       // caller's sequence don't reach the message. It throws
                                       // ArgumentException on a duplicate key and
                                       // ArgumentNullException on a null key.
                                       Dictionary<string, IComponentDetails> covComponents = components.ThrowIfNull(nameof(components)).ToDictionary(kvp => kvp.Key,kvp => kvp.Value);
                                       Components = new ReadOnlyDictionary<string, IComponentDetails>(covComponents);
                                   }

	/// <summary>
	/// Generates a fresh RequestorId for callers that have none.
	/// </summary>
	public ComponentsInstalledCollected(IEnumerable<KeyValuePair<string, IComponentDetails>> components) : this (Guid.NewGuid(), components){}

	/// <summary>
	///     Gets the requestor identifier.
	/// </summary>
	/// <value>
	///     The requestor identifier.
	/// </value>
	public Guid RequestorId {	 get; }

	/// <summary>
	///     Gets the components.
	/// </summary>
	/// <value>
	///     The components.
	/// </value>
	public IReadOnlyDictionary<string, IComponentDetails> Components {	 get; }
}
