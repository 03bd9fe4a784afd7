using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.DTOs;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

namespace Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Messages.Commands
{
    /// <summary>
    /// Record equality compares the licence collection by reference, so two commands built from
    /// equal lists are still unequal.
    /// </summary>
    public record MapSoftwareLicenseFeature : MapToDitto
    {
        private readonly IReadOnlyCollection<SoftwareLicenseDetails> _softwareLicenses;

        /// <inheritdoc />
        protected override Type EqualityContract => typeof(MapSoftwareLicenseFeature);

        /// <summary>
        /// Constructor
        /// </summary>
        public MapSoftwareLicenseFeature(Guid correlationId, string thingId, DittoCommand command, IEnumerable<SoftwareLicenseDetails> softwareLicenses)
            : base(correlationId, thingId, command)
        {
            // Copied once here so later changes to the caller's sequence, or a lazy query, cannot
            // alter the message after it is sent.
            _softwareLicenses = ConvertToReadOnlyCollection(softwareLicenses);
        }

        /// <summary>
        /// Gets the list of software licenses.
        /// </summary>
        public IReadOnlyCollection<SoftwareLicenseDetails> SoftwareLicenses => _softwareLicenses;

        private static IReadOnlyCollection<SoftwareLicenseDetails> ConvertToReadOnlyCollection(IEnumerable<SoftwareLicenseDetails> softwareLicenses)
        {
            // A null sequence throws ArgumentNullException; an empty one is accepted.
            ArgumentNullException.ThrowIfNull(softwareLicenses, nameof(softwareLicenses));

            return new ReadOnlyCollection<SoftwareLicenseDetails>(softwareLicenses.ToList());
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <remarks>
        /// The string will be a comma separated list of all member properties with their respective values.
        /// </remarks>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        [Pure]
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append("MapSoftwareLicenseFeature");
            builder.Append(" { ");

            if (PrintMembers(builder))
                builder.Append(' ');

            builder.Append('}');

            return builder.ToString();
        }

        /// <summary>
        /// Appends the member properties and their respective values as a comma separated list to the specified string builder.
        /// </summary>
        /// <remarks>Returns 'true' when member properties were present. Otherwise returns 'false'.</remarks>
        /// <param name="builder">The <see cref="StringBuilder"/> to which the member properties are to be added to.</param>
        /// <returns>Returns false if no members were printed. Otherwise returns true.</returns>
        protected override bool PrintMembers(StringBuilder builder)
        {
            // The separator goes in only when the base printed something, so the output never
            // starts with a comma.
            if (base.PrintMembers(builder))
                builder.Append(", ");

            builder.Append($"{nameof(SoftwareLicenses)} = ");
            // Appends the collection's own ToString, not the individual licences.
            builder.Append(SoftwareLicenses);

            return true;
        }
    }
}
