using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// MappedSoftwareUpdatableLastOperationProperty
    /// </summary>
    public record MappedSoftwareUpdatableLastOperationProperty : MappedResponse<IPayload, Exception>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableLastOperationProperty"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedSoftwareUpdatableLastOperationProperty(Guid requestorId, IPayload result) : base(requestorId, result)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableLastOperationProperty"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="error">The error.</param>
        public MappedSoftwareUpdatableLastOperationProperty(Guid requestorId, Exception error) : base(requestorId, error)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Produces "MappedSoftwareUpdatableLastOperationProperty { RequestorId = ..., Response
            // = ... }". The name is hard-coded and does not track renames.
            var builder = new StringBuilder();
            builder.Append("MappedSoftwareUpdatableLastOperationProperty");
            builder.Append(" { ");
            // This is always true through the base, so the space before "}" is always written.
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
            // No own members exist, so printing shows exactly the inherited id and result.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The base hash takes in EqualityContract, so the runtime type counts together with
            // the requestor id and the result.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedSoftwareUpdatableLastOperationProperty? other)
        {
            // The same instance is equal without further work. Others must match in runtime type,
            // id and result, and null returns false.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableLastOperationProperty"/> class.
        /// </summary>
        /// <param name="original">The MappedSoftwareUpdatableLastOperationProperty instance to copy.</param>
        protected MappedSoftwareUpdatableLastOperationProperty(MappedSoftwareUpdatableLastOperationProperty original) : base(original)
        {
        }
    }
}
