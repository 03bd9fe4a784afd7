using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands
{
    /// <summary>
    /// MapDeviceHealthActiveSensorProperty
    /// </summary>
    public record MapDeviceHealthActiveSensorProperty : MapDittoProtocolPayload<ActiveSensorProviderDetails>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapDeviceHealthActiveSensorProperty"/> class.
        /// </summary>
        /// <param name="thingId">The thing identifier.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="command">The command.</param>
        public MapDeviceHealthActiveSensorProperty(string thingId, ActiveSensorProviderDetails propertyInfo, DittoCommand command) : base(thingId, propertyInfo, command)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Wraps whatever MapDittoProtocolPayload prints in
            // "MapDeviceHealthActiveSensorProperty { ... }". The name is a literal and must follow
            // a rename by hand.
            var builder = new StringBuilder();
            builder.Append("MapDeviceHealthActiveSensorProperty");
            builder.Append(" { ");
            // The space before the closing brace is written only when the base PrintMembers
            // returns true.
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
            // This record adds no members, so printing comes entirely from
            // MapDittoProtocolPayload.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashing is whatever the base defines for the thing id, the details and the command.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MapDeviceHealthActiveSensorProperty? other)
        {
            // The same instance returns true at once. Every other case, including null, is decided
            // by the base.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapDeviceHealthActiveSensorProperty"/> class.
        /// </summary>
        /// <param name="original">The MapDeviceHealthActiveSensorProperty instance to copy.</param>
        protected MapDeviceHealthActiveSensorProperty(MapDeviceHealthActiveSensorProperty original) : base(original)
        {
        }
    }
}
