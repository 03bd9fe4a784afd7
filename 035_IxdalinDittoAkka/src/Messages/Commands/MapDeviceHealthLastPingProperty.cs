using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands
{
    /// <summary>
    /// MapDeviceHealthLastPingProperty
    /// </summary>
    public record MapDeviceHealthLastPingProperty : MapDittoProtocolPayload<ProviderPingDetails>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapDeviceHealthLastPingProperty"/> class.
        /// </summary>
        /// <param name="thingId">The thing identifier.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="command">The command.</param>
        public MapDeviceHealthLastPingProperty(string thingId, ProviderPingDetails propertyInfo, DittoCommand command) : base(thingId, propertyInfo, command)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Wraps the base output in "MapDeviceHealthLastPingProperty { ... }". This literal
            // does not follow a rename of the type.
            var builder = new StringBuilder();
            builder.Append("MapDeviceHealthLastPingProperty");
            builder.Append(" { ");
            // A space is added before "}" only if the base PrintMembers reports true.
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        /// <inheritdoc />
        protected override bool PrintMembers(StringBuilder builder)
        {
            // The record declares nothing of its own, so printing is entirely inherited from
            // MapDittoProtocolPayload.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash is taken unchanged from MapDittoProtocolPayload.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MapDeviceHealthLastPingProperty? other)
        {
            // The same instance returns true. Any other argument, null included, is judged by the
            // base.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapDeviceHealthLastPingProperty"/> class.
        /// </summary>
        /// <param name="original">The MapDeviceHealthLastPingProperty instance to copy.</param>
        protected MapDeviceHealthLastPingProperty(MapDeviceHealthLastPingProperty original) : base(original)
        {
        }
    }
}
