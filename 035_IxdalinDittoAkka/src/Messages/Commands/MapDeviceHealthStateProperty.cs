using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands
{
    /// <summary>
    /// MapDeviceHealthStateProperty
    /// </summary>
    public record MapDeviceHealthStateProperty : MapDittoProtocolPayload<ProviderStateDetails>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapDeviceHealthStateProperty"/> class.
        /// </summary>
        /// <param name="thingId">The thing identifier.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="command">The command.</param>
        public MapDeviceHealthStateProperty(string thingId, ProviderStateDetails propertyInfo, DittoCommand command) : base(thingId, propertyInfo, command)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Wraps the base output in "MapDeviceHealthStateProperty { ... }". The name is
            // hard-coded and must be updated on a rename.
            var builder = new StringBuilder();
            builder.Append("MapDeviceHealthStateProperty");
            builder.Append(" { ");
            // The space before the closing brace appears only when the base PrintMembers returns
            // true.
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
            // No own members exist, so the printed content comes wholly from
            // MapDittoProtocolPayload.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash is the base's, computed from whatever members it defines.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MapDeviceHealthStateProperty? other)
        {
            // The reference check short-circuits. Null and every other case are decided by the
            // base.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapDeviceHealthStateProperty"/> class.
        /// </summary>
        /// <param name="original">The MapDeviceHealthStateProperty instance to copy.</param>
        protected MapDeviceHealthStateProperty(MapDeviceHealthStateProperty original) : base(original)
        {
        }
    }
}
