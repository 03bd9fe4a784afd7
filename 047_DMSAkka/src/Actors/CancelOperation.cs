using Akka.Event;
using Ixdalin.Foundation;
using Ixdalin.Foundation.ErrorHandling;
using DMS.Akka.Messages.Events;
using DMS.Akka.Messages.Queries;
using DMS.Akka.Services.Interfaces;
using DMS.SharedDomain.Models;

namespace DMS.Akka.Actors;
/// <summary>
/// A message with no data; its type alone is the signal.
/// </summary>
internal record CancelOperation();
