/*
 * Reply event for a software-license mapping request, keyed by the request's correlation id. It
 * holds either the mapped PayloadDetails or the Exception that caused the failure, and the two
 * constructors pick which.
 */
using System;
using System.Diagnostics.Contracts;
using System.Text;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

namespace Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Messages.Events
{
    public record MappedSoftwareLicenseFeature : MappedEvent<PayloadDetails, Exception>
    {
        /// <inheritdoc />
        [Pure]
        protected override Type EqualityContract => typeof(MappedSoftwareLicenseFeature);

        /// <inheritdoc />
        public MappedSoftwareLicenseFeature(Guid correlationId, PayloadDetails outcome)
            : base(correlationId, outcome)
        { }

        /// <inheritdoc />
        public MappedSoftwareLicenseFeature(Guid correlationId, Exception cause)
            : base(correlationId, cause)
        { }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        [Pure]
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("MappedSoftwareLicenseFeature");
            builder.Append(" { ");
            // The space is added only when the base printed something, so an empty member list
            // yields MappedSoftwareLicenseFeature { }.
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        /// <inheritdoc />
        protected override bool PrintMembers(StringBuilder builder)
        {
            // Adds no members of its own, so the text shows only what the base event prints.
            return base.PrintMembers(builder);
        }
    }
}
