/*
 * Command record carrying a correlation id. Its TOPIC equals the type name,
 * "CollectPackagesInstalled".
 */
using System;

using Ixdalin.Foundation;

using ServiceBus.Akka.Messages.Contract;

namespace ServiceBus.Akka.Features.Subscription.Messages.Commands
{
	public record CollectPackagesInstalled(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
	{
		public static readonly string TOPIC = nameof(CollectPackagesInstalled);
	}
}
