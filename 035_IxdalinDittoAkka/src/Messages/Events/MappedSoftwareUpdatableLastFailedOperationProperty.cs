using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// MappedSoftwareUpdatableLastFailedOperationProperty
    /// </summary>
    public record MappedSoftwareUpdatableLastFailedOperationProperty : MappedResponse<IPayload, Exception>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableLastFailedOperationProperty"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedSoftwareUpdatableLastFailedOperationProperty(Guid requestorId, IPayload result) : base(requestorId, result)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableLastFailedOperationProperty"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="error">The error.</param>
        public MappedSoftwareUpdatableLastFailedOperationProperty(Guid requestorId, Exception error) : base(requestorId, error)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Produces "MappedSoftwareUpdatableLastFailedOperationProperty { RequestorId = ...,
            // Response = ... }". The literal name must match the record after any rename.
            var builder = new StringBuilder();
            builder.Append("MappedSoftwareUpdatableLastFailedOperationProperty");
            builder.Append(" { ");
            // The inherited PrintMembers always returns true, so the trailing space is always
            // written.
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
            // Nothing is added, so the output lists only the inherited RequestorId and Response.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The base hash includes EqualityContract, so the runtime type is mixed in alongside
            // the id and the result.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedSoftwareUpdatableLastFailedOperationProperty? other)
        {
            // The reference check short-circuits. The base then requires the same runtime type, id
            // and result, and returns false for null.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableLastFailedOperationProperty"/> class.
        /// </summary>
        /// <param name="original">The MappedSoftwareUpdatableLastFailedOperationProperty instance to copy.</param>
        protected MappedSoftwareUpdatableLastFailedOperationProperty(MappedSoftwareUpdatableLastFailedOperationProperty original) : base(original)
        {
        }
    }
}
