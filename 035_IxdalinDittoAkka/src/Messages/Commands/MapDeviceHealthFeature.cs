using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands
{
    /// <summary>
    /// MapDeviceHealthFeature
    /// </summary>
    public record MapDeviceHealthFeature : MapDittoProtocolPayload<HealthProviderDetails>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapDeviceHealthFeature"/> class.
        /// </summary>
        /// <param name="thingId">The thing identifier.</param>
        /// <param name="featureInfo">The feature info.</param>
        /// <param name="command">The command.</param>
        public MapDeviceHealthFeature(string thingId, HealthProviderDetails featureInfo, DittoCommand command) : base(thingId, featureInfo, command)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Wraps the base members in "MapDeviceHealthFeature { ... }". The hard-coded name must
            // be changed if the record is renamed.
            var builder = new StringBuilder();
            builder.Append("MapDeviceHealthFeature");
            builder.Append(" { ");
            // The trailing space depends on the base PrintMembers returning true.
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
            // No members are added, so the printed text is exactly what MapDittoProtocolPayload
            // writes.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash is taken unchanged from the base.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MapDeviceHealthFeature? other)
        {
            // The reference check only short-circuits. Null and all other comparisons are left to
            // the base.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapDeviceHealthFeature"/> class.
        /// </summary>
        /// <param name="original">The MapDeviceHealthFeature instance to copy.</param>
        protected MapDeviceHealthFeature(MapDeviceHealthFeature original) : base(original)
        {
        }
    }
}
