/*
 * Resolves a component's installed version over cluster pub-sub. A CollectComponentInfo request is
 * republished as a MapComponentInfo command. The MappedComponentInfo reply ends as exactly one
 * CollectedComponentInfo, except for an ok result that throws, which is handled on restart. Errors
 * pass straight through. A blank version falls back to the operating-system software list, fetched
 * for the same correlation id. Subscriptions are tied to the actor's lifetime.
 */
using System;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.SoftwareComponents.DTO;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;
using InstallationDomain.Akka.Features.SoftwareComponents.Services.Contract;
using Akka.Actor;
using Akka.Event;
using Akka.Cluster.Tools.PublishSubscribe;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Actors;

public class ComponentMapper : ReceiveActor
{
	public const string Name = "ComponentMapper";

	private readonly ILoggingAdapter _log;
	private readonly IActorRef _mediator;
	private readonly IOperationSystemMapper _operationSystemMapper;
	private readonly string[] _topicsSubscribe;

	public ComponentMapper(IOperationSystemMapper operationSystemMapper)
	{
		// PreStart subscribes to both topics and PostStop unsubscribes, so the actor receives the
		// request and the mapped reply through the mediator.
		_topicsSubscribe = new[]
		{
			CollectComponentInfo.TOPIC,
			MappedComponentInfo.TOPIC
		};

		ArgumentNullException.ThrowIfNull(operationSystemMapper, nameof(operationSystemMapper));
		_operationSystemMapper = operationSystemMapper;

		// Get a reference to the logger
		_log = Context.GetLogger();

		// Use the Distributed Pub Sub extension.
		var system = Context.System;
		_mediator = DistributedPubSub.Get(system).Mediator;

		Receive<CollectComponentInfo>(msg =>
		{
			_log.ReceiveMessageInfo(Name, msg, Sender);
	
			// The correlation id and component name carry over, so the later MappedComponentInfo
			// can be tied back to this request.
			var command = new MapComponentInfo(msg.CorrelationId, msg.ComponentName);
	
			_mediator.Tell(new Publish(MapComponentInfo.TOPIC, command));
		});
	
		// Predicate-filtered handlers: error outcomes land here, ok outcomes in the next handler.
		Receive<MappedComponentInfo>(msg => msg.Outcome.IsError, (msg) =>
		{
			_log.ReceiveMessageInfo(Name, msg, Sender);
	
			var completed = new CollectedComponentInfo(msg.CorrelationId, msg.ComponentName, msg.Outcome.Error);

			_mediator.Tell(new Publish(CollectedComponentInfo.TOPIC, completed));
		});
	
		Receive<MappedComponentInfo>(msg => msg.Outcome.IsOk, msg =>
		{
			_log.ReceiveMessageInfo(Name, msg, Sender);
	
			// A non-blank version counts as found, and the OS lookup is skipped.
			if (!string.IsNullOrWhiteSpace(msg.Outcome.Ok.Version))
			{
				_log.Info("Component Founded at beginning");
				var completed = new CollectedComponentInfo(msg.CorrelationId, msg.ComponentName, msg.Outcome.Ok);
				_mediator.Tell(new Publish(CollectedComponentInfo.TOPIC, completed));
				return;
			}

			// A failed lookup publishes the lookup's error instead of the mapped result.
			if (!_operationSystemMapper.TryGetSoftwareInfo(msg.CorrelationId, out var osDetails))
			{
				_log.Debug("Operation System Software Mapping Error");
				var completed = new CollectedComponentInfo(msg.CorrelationId, msg.ComponentName, osDetails.Error);
				_mediator.Tell(new Publish(CollectedComponentInfo.TOPIC, completed));
				return;

			}
			if (!osDetails.Ok.TryGetValue(msg.ComponentName, out var c))
			{
				_log.Debug("Component NOT Founded on Operation System");
				// The component is absent from the OS list as well, so the original ok result is
				// published unchanged, still with its blank version.
				var completed = new CollectedComponentInfo(msg.CorrelationId, msg.ComponentName, msg.Outcome.Ok);
				_mediator.Tell(new Publish(CollectedComponentInfo.TOPIC, completed));
				return;
			}

			_log.Info("Component Founded at end");
			// The name and version come from the OS entry, not from the mapped result.
			var complete = new CollectedComponentInfo(msg.CorrelationId, msg.ComponentName, new ComponentElement(c.Name, c.Version));
			
			_mediator.Tell(new Publish(CollectedComponentInfo.TOPIC, complete));
		});
	}

	public static Props CreateProps(IOperationSystemMapper operationSystemMapper)
	{
		return Props.Create<ComponentMapper>(operationSystemMapper);
	}

	/// <summary>
	/// When handling a MappedComponentInfo throws, a result carrying the exception is published
	/// before restarting, so subscribers still get an answer. Other messages get none.
	/// </summary>
	protected override void PreRestart(Exception cause, object message)
	{
		switch (message)
		{
			case MappedComponentInfo msg:
				var completed = new CollectedComponentInfo(msg.CorrelationId, msg.ComponentName, cause);
				_mediator.Tell(new Publish(CollectedComponentInfo.TOPIC, completed));
				break;
		}
		
		base.PreRestart(cause, message);
	}

	protected override void PreStart()
	{
		_topicsSubscribe.ForEach(topic =>
		{
			_mediator.Tell(new Subscribe(topic, Self));
		});

		base.PreStart();
	}

	protected override void PostStop()
	{
		_topicsSubscribe.ForEach(topic =>
		{
			_mediator.Tell(new Unsubscribe(topic, Self));
		});
		
		base.PostStop();
	}
}
