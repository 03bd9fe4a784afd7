using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// MappedSoftwareUpdatableFeature
    /// </summary>
    public record MappedSoftwareUpdatableFeature : MappedResponse<IPayload, Exception>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableFeature"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedSoftwareUpdatableFeature(Guid requestorId, IPayload result) : base(requestorId, result)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableFeature"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="error">The error.</param>
        public MappedSoftwareUpdatableFeature(Guid requestorId, Exception error) : base(requestorId, error)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Produces "MappedSoftwareUpdatableFeature { RequestorId = ..., Response = ... }". The
            // name is a literal and will not follow a rename.
            var builder = new StringBuilder();
            builder.Append("MappedSoftwareUpdatableFeature");
            builder.Append(" { ");
            // This is always true through the inherited PrintMembers, so the space before "}" is
            // always present.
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
            // The record adds no members, so only the inherited RequestorId and Response appear.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The base hash includes EqualityContract, so the runtime type is part of the value
            // together with the id and the result.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedSoftwareUpdatableFeature? other)
        {
            // The reference check handles the same instance. Everything else, including null, goes
            // to the base, which also requires the same runtime type.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableFeature"/> class.
        /// </summary>
        /// <param name="original">The MappedSoftwareUpdatableFeature instance to copy.</param>
        protected MappedSoftwareUpdatableFeature(MappedSoftwareUpdatableFeature original) : base(original)
        {
        }
    }
}
