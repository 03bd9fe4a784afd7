/*
 * An empty, parameterless record used only as a signal message type.
 */
using Akka.Event;
using Ixdalin.Foundation;
using DMS.Akka.Messages.Events;
using DMS.Akka.Messages.Queries;
using DMS.Akka.Services.Interfaces;

namespace DMS.Akka.Actors;
internal record CancelOperation();
