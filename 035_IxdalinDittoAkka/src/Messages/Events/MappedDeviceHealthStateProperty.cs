using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// MappedDeviceHealthStateProperty
    /// </summary>
    public record MappedDeviceHealthStateProperty : MappedResponse<IPayload, Exception>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MappedDeviceHealthStateProperty"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedDeviceHealthStateProperty(Guid requestorId, IPayload result) : base(requestorId, result)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedDeviceHealthStateProperty"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="cause">The cause.</param>
        public MappedDeviceHealthStateProperty(Guid requestorId, Exception cause) : base(requestorId, cause)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Builds "MappedDeviceHealthStateProperty { RequestorId = ..., Response = ... }". The
            // name is hard-coded and does not follow a rename of the record.
            var builder = new StringBuilder();
            builder.Append("MappedDeviceHealthStateProperty");
            builder.Append(" { ");
            // The inherited PrintMembers always returns true, so the separating space is always
            // added.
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
            // There are no extra members, so only RequestorId and Response are printed.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // EqualityContract is part of the base hash, so this type's hash is mixed apart from
            // that of a sibling record with the same id and result.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedDeviceHealthStateProperty? other)
        {
            // The reference check short-circuits for the same instance. A null argument reaches
            // the base, which returns false.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedDeviceHealthStateProperty"/> class.
        /// </summary>
        /// <param name="original">The MappedDeviceHealthStateProperty instance to copy.</param>
        protected MappedDeviceHealthStateProperty(MappedDeviceHealthStateProperty original) : base(original)
        {
        }
    }
}
