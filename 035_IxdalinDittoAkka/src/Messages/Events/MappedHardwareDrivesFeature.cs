using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// MappedHardwareDrivesFeature
    /// </summary>
    public record MappedHardwareDrivesFeature : MappedResponse<IPayload, Exception>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MappedHardwareDrivesFeature"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedHardwareDrivesFeature(Guid requestorId, IPayload result) : base(requestorId, result)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedHardwareDrivesFeature"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="cause">The cause.</param>
        public MappedHardwareDrivesFeature(Guid requestorId, Exception cause) : base(requestorId, cause)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Yields "MappedHardwareDrivesFeature { RequestorId = ..., Response = ... }". The
            // literal name must be kept in step with the record name.
            var builder = new StringBuilder();
            builder.Append("MappedHardwareDrivesFeature");
            builder.Append(" { ");
            // This is always true through the base PrintMembers, so a space always precedes the
            // closing brace.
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
            // The record declares no members, so printing shows only the inherited id and result.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The base folds EqualityContract into the hash, so the runtime type contributes to
            // the value.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedHardwareDrivesFeature? other)
        {
            // The same instance is equal without comparing fields. Other records of the same
            // runtime type need a matching id and result.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedHardwareDrivesFeature"/> class.
        /// </summary>
        /// <param name="original">The MappedHardwareDrivesFeature instance to copy.</param>
        protected MappedHardwareDrivesFeature(MappedHardwareDrivesFeature original) : base(original)
        {
        }
    }
}
