/*
 * Asks for the installed components; the parameterless constructor makes a fresh id.
 */
using System;

namespace InstallationDomain.Akka.Messages.Queries;
public record CollectComponentsInstalled(Guid RequestorId) {
  public CollectComponentsInstalled() : this(Guid.NewGuid()) { }
}
