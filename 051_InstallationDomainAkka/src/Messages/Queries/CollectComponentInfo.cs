/*
 * Asks for one named component's information, tagged with a requestor id.
 */
using System;

namespace InstallationDomain.Akka.Messages.Queries;
public record CollectComponentInfo(Guid RequestorId, string ComponentName) {
  /// <summary>
  /// Generates a fresh random requestor id when the caller gives none.
  /// </summary>
  public CollectComponentInfo(string ComponentName) : this(Guid.NewGuid(), ComponentName) { }
}
