namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Contract.Events
{
    using Ixdalin.BelraRo.Akka.Messages.Contract;
    using Ixdalin.Foundation;
    using System;
    
    /// <summary>
    /// Represents an abstract base record for events associated with a gateway service, encapsulating
    /// common attributes and behavior for mapped events that are correlated with specific operations.
    /// </summary>
    /// <remarks>
    /// This record extends MessageIdentifiable by adding the provider through which the event
    /// was received. The provider must not be null.
    /// </remarks>
    public abstract record MappedGatewayServiceEvent<T>
        : MessageIdentifiable<T>
        , IEquatable<MappedGatewayServiceEvent<T>>
    {
        /// <summary>
        /// Protected so only derived event records can build one. A null provider throws
        /// ArgumentNullException before the field is assigned, so Provider is never null once
        /// constructed.
        /// </summary>
        protected MappedGatewayServiceEvent
        (
            T correlationId,
            string provider
        ) : base(correlationId)
        {
            ArgumentNullException.ThrowIfNull(provider);
            this.provider = provider.ThrowIfNull();
        }

        /// <summary>
        /// Gets the provider associated with the entity.
        /// </summary>
        public string Provider => provider;

        private readonly string provider;
    }
}
