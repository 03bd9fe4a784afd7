/*
 * Bridges the UI's user-company lookup and the remote portal over Akka distributed pub-sub. A
 * local MapUserCompanies command is republished on the remote portal's request topic. Replies
 * arriving on the reply topic become MappedUserCompanies events on the local event stream,
 * carrying either the error or the company list. The correlation id is copied through in both
 * directions. Replies reach this actor only after PreStart has subscribed it.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.RemotePortal.Akka.Messages.Commands;
using Ixdalin.RemotePortal.Akka.Messages.Events;
using SelreDor.UI.Akka.Features.CloudProvider.DTOs;
using MapUserCompanies = SelreDor.UI.Akka.Features.CloudProvider.Messages.Command.MapUserCompanies;
using MappedUserCompanies = SelreDor.UI.Akka.Features.CloudProvider.Messages.Events.MappedUserCompanies;
using CompanyDetails = Ixdalin.RemotePortal.Akka.DTO.CompanyDetails;

namespace SelreDor.UI.Akka.RemotePortal.Actors
{
    /// <summary>
    /// <see href="https://doc.akka.io/docs/akka/current/actors.html#creating-actors">Create an Actor</see>
    /// </summary>
    public sealed class SelreDorUIRemotePortalMapper : ReceiveActor
    {
        public const string NAME = nameof(SelreDorUIRemotePortalMapper);

        private readonly IActorRef _mediator;
        private readonly EventStream _eventStream;
        /// <summary>
        /// Only the reply topic is listed, so this actor never receives its own outgoing requests
        /// from the mediator.
        /// </summary>
        private readonly string[] _topicsSubscribe;

        public SelreDorUIRemotePortalMapper()
        {
            _topicsSubscribe =
            [
                MappedRemotePortalUserCompanies.TOPIC,
            ];
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _eventStream = Context.System.EventStream;

            // Nothing is sent back to the sender here; the result arrives later as a separate
            // pub-sub message.
            Receive<MapUserCompanies>(
                msg =>
                {
                    MapRemotePortalUserCompanies m = new(
                        msg.CorrelationId,
                        msg.UserName,
                        msg.Password);

                    _mediator.Tell(new Publish(
                        MapRemotePortalUserCompanies.TOPIC,
                        m));
                });

            // The predicate picks this handler for error outcomes, so the published event carries
            // the error instead of a list.
            Receive<MappedRemotePortalUserCompanies>(
                msg => msg.Outcome.IsError,
                msg =>
                {
                    MappedUserCompanies m = new(
                        msg.CorrelationId,
                        msg.Outcome.Error);

                    _eventStream.Publish(m);
                });

            Receive<MappedRemotePortalUserCompanies>(
                msg => msg.Outcome.IsOk,
                msg =>
                {
                    // Each company becomes a UserCompanyDetails, collected into a read-only list
                    // that subscribers cannot change.
                    var items = msg.Outcome.Ok
                        .Select(company => new UserCompanyDetails(
                            company.CompanyRemoteID,
                            company.CompanyName,
                            company.UserRole,
                            company.Verified))
                        .ToList()
                        .AsReadOnly();

                    MappedUserCompanies m = new(
                        msg.CorrelationId,
                        items);

                    _eventStream.Publish(m);
                });
        }

        protected override void PreStart()
        {
            base.PreStart();

            // Each topic gets one Subscribe with Self, after base.PreStart, so the mediator routes
            // messages on that topic to this actor.
            _topicsSubscribe.ForEach(
                topic => _mediator.Tell(new Subscribe(
                    topic,
                    Self)));
        }
    }
}
