using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// MappedSoftwareUpdatableOperationInfo
    /// </summary>
    public record MappedSoftwareUpdatableOperationInfo : MappedResponse<ISoftwareUpdatableOperationResult, Exception>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableOperationInfo"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedSoftwareUpdatableOperationInfo(Guid requestorId, ISoftwareUpdatableOperationResult result) : base(requestorId, result)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableOperationInfo"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="error">The error.</param>
        public MappedSoftwareUpdatableOperationInfo(Guid requestorId, Exception error) : base(requestorId, error)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Produces "MappedSoftwareUpdatableOperationInfo { RequestorId = ..., Response = ...
            // }". The literal must be updated if the record is renamed.
            var builder = new StringBuilder();
            builder.Append("MappedSoftwareUpdatableOperationInfo");
            builder.Append(" { ");
            // The base always returns true, so a space always precedes the closing brace.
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
            // The result here is an ISoftwareUpdatableOperationResult rather than an IPayload.
            // Printing is still just the inherited RequestorId and Response.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The base includes EqualityContract, so the hash reflects this runtime type as well
            // as the id and the result.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedSoftwareUpdatableOperationInfo? other)
        {
            // The reference check comes first. The base then requires the same runtime type, id
            // and result, and returns false for null.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableOperationInfo"/> class.
        /// </summary>
        /// <param name="original">The MappedSoftwareUpdatableOperationInfo instance to copy.</param>
        protected MappedSoftwareUpdatableOperationInfo(MappedSoftwareUpdatableOperationInfo original) : base(original)
        {
        }
    }
}
