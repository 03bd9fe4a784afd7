/*
 * Holds a requestor id and a read-only snapshot of component details keyed by component name. The
 * main constructor copies the given pairs into a new dictionary, so the message keeps its own copy
 * of the pairs as they were when it was built.
 */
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
/// <seealso cref="System.IEquatable&lt;InstallationDomain.Akka.Messages.Queries.MappedComponentsInstalled&gt;" />
public record MappedComponentsInstalled
{
    /// <summary>
    /// Holds the string "MappedComponentsInstalled", taken from the type name by nameof.
    /// </summary>
    public static readonly string Topic = nameof(MappedComponentsInstalled);

	

	public MappedComponentsInstalled(Guid requestorId, 
                                   IEnumerable<KeyValuePair<string, IComponentDetails>> components)
                                   {
                                       this.RequestorId = requestorId;
                                       // ToDictionary reads the sequence once and throws
                                       // ArgumentException on a repeated key, so each component
                                       // name may appear only once.
                                       Dictionary<string, IComponentDetails> covComponents = components.ThrowIfNull(nameof(components)).ToDictionary(kvp => kvp.Key,kvp => kvp.Value);
                                       Components = new ReadOnlyDictionary<string, IComponentDetails>(covComponents);
                                   }

	/// <summary>
	/// Without an explicit requestor id, a new Guid from Guid.NewGuid() is used.
	/// </summary>
	public MappedComponentsInstalled(IEnumerable<KeyValuePair<string, IComponentDetails>> components) : this (Guid.NewGuid(), components){}	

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
