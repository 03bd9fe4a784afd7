/*
 * Carries a request to map the installed-dependencies property of one thing to Ditto, holding a
 * single key-to-details map of installed software. The constructor checks for null and copies the
 * given pairs into a new dictionary exposed read-only, fixing its contents at construction time.
 */
namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Commands;

#region

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

#endregion

public record
  MapSoftwareUpdatableInstalledDependenciesProperty : MapToDitto
{
  private readonly IReadOnlyDictionary<string, SoftwareDetails> softwareInstalled;

  public MapSoftwareUpdatableInstalledDependenciesProperty(Guid correlationId, string thingId, DittoCommand command,
    IEnumerable<KeyValuePair<string, SoftwareDetails>> softwareInstalled) : base(correlationId, thingId, command)
  {
    ArgumentNullException.ThrowIfNull(softwareInstalled);

    this.softwareInstalled = ConvertToReadOnlyDictionary(softwareInstalled);
  }

  #region Public Properties

  public IReadOnlyDictionary<string, SoftwareDetails> SoftwareInstalled => softwareInstalled;

  #endregion

  private static IReadOnlyDictionary<string, SoftwareDetails> ConvertToReadOnlyDictionary(
    IEnumerable<KeyValuePair<string, SoftwareDetails>> softwareInstalled)
  {
    ArgumentNullException.ThrowIfNull(softwareInstalled);

    // ToDictionary throws on a repeated or null key, so such input stops construction, while an
    // empty sequence yields an empty read-only map.
    IReadOnlyDictionary<string, SoftwareDetails> res = softwareInstalled
      .ToDictionary(kvp => kvp.Key,
        kvp => kvp.Value) // Convert SoftwareInstalled to Dictionary
      .AsReadOnly(); // Convert Dictionary to ReadOnly Dictionary

    return res;
  }
}
