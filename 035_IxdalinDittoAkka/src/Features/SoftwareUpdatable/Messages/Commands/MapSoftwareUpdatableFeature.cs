/*
 * Carries a request to map a software-updatable feature for one thing to Ditto, bundling the
 * module type with two key-to-details maps, one for installed software and one for installed
 * context. The constructor rejects null arguments, then copies each incoming key-value sequence
 * into its own read-only dictionary through ConvertToReadOnlyDictionary, so the properties expose
 * contents fixed at construction.
 */
namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Commands;

#region

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

#endregion

public record MapSoftwareUpdatableFeature : MapToDitto
{
  private readonly string softwareModuleType;
  private readonly IReadOnlyDictionary<string, SoftwareDetails> softwareInstalled;
  private readonly IReadOnlyDictionary<string, SoftwareDetails> contextInstalled;

  public MapSoftwareUpdatableFeature(Guid correlationId, string thingId, DittoCommand command,
    string softwareModuleType,
    IEnumerable<KeyValuePair<string, SoftwareDetails>> softwareInstalled,
    IEnumerable<KeyValuePair<string, SoftwareDetails>> contextInstalled) : base(correlationId, thingId, command)
  {
    ArgumentNullException.ThrowIfNull(softwareModuleType);
    ArgumentNullException.ThrowIfNull(softwareInstalled);
    ArgumentNullException.ThrowIfNull(contextInstalled);

    this.softwareModuleType = softwareModuleType;
    // A repeated or null key in either sequence makes ToDictionary throw, so the record is never
    // built; for example, two entries with the same key fail here.
    this.softwareInstalled = ConvertToReadOnlyDictionary(softwareInstalled);
    this.contextInstalled = ConvertToReadOnlyDictionary(contextInstalled);
  }

  #region Public Properties
  public string SoftwareModuleType => softwareModuleType;
  public IReadOnlyDictionary<string, SoftwareDetails> SoftwareInstalled => softwareInstalled;
  public IReadOnlyDictionary<string, SoftwareDetails> ContextInstalled => contextInstalled;


  #endregion

  private static IReadOnlyDictionary<string, SoftwareDetails> ConvertToReadOnlyDictionary(
    IEnumerable<KeyValuePair<string, SoftwareDetails>> softwareInstalled)
  {
    ArgumentNullException.ThrowIfNull(softwareInstalled);

    // A new Dictionary is filled before it is wrapped, so later changes to the caller's collection
    // do not show through the returned view, and an empty sequence gives an empty map.
    IReadOnlyDictionary<string, SoftwareDetails> res = softwareInstalled
      .ToDictionary(kvp => kvp.Key, kvp => kvp.Value) // Convert SoftwareInstalled to Dictionary
      .AsReadOnly(); // Convert Dictionary to ReadOnly Dictionary

    return res;
  }
}
