/*
 * Reply carrying one component's information, or the exception that prevented collecting it,
 * together with the requestor id of the query.
 */
using System;
using Ixdalin.Foundation;
using InstallationDomain.Akka.DTO.Interface;

namespace InstallationDomain.Akka.Messages.Queries;
public record ComponentInfoCollected {
  public ComponentInfoCollected(Guid requestorId, Result<IComponentElement, Exception> info) {
    RequestorId = requestorId;
    Info = info;
  }
  /// <summary>
  /// Convenience constructors wrap a component via Result.Ok or an exception via Result.Error, then
  /// delegate to the primary constructor.
  /// </summary>
  public ComponentInfoCollected(Guid requestorId, IComponentElement app) : this(requestorId, Result.Ok<IComponentElement>(app)) { }
  public ComponentInfoCollected(Guid requestorId, Exception ex) : this(requestorId, Result.Error<IComponentElement>(ex)) { }

  public Guid RequestorId { get; }
  public Result<IComponentElement, Exception> Info { get; }
}
