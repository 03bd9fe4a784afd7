using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// MappedDeviceHealthLastPingProperty
    /// </summary>
    public record MappedDeviceHealthLastPingProperty : MappedResponse<IPayload, Exception>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MappedDeviceHealthLastPingProperty"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedDeviceHealthLastPingProperty(Guid requestorId, IPayload result) : base(requestorId, result)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedDeviceHealthLastPingProperty"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="cause">The cause.</param>
        public MappedDeviceHealthLastPingProperty(Guid requestorId, Exception cause) : base(requestorId, cause)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Builds "MappedDeviceHealthLastPingProperty { RequestorId = ..., Response = ... }".
            // The type name is a literal, so it must be updated by hand if the record is renamed.
            var builder = new StringBuilder();
            builder.Append("MappedDeviceHealthLastPingProperty");
            builder.Append(" { ");
            // The base PrintMembers always returns true, so the space before the closing brace is
            // always written.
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
            // This record has no members of its own, so the output is exactly the inherited
            // RequestorId and Response.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The base hash includes EqualityContract, so the runtime type counts alongside the id
            // and the result.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedDeviceHealthLastPingProperty? other)
        {
            // The same instance returns true at once. Otherwise the base compares type, id and
            // result, and gives false for null.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedDeviceHealthLastPingProperty"/> class.
        /// </summary>
        /// <param name="original">The MappedDeviceHealthLastPingProperty instance to copy.</param>
        protected MappedDeviceHealthLastPingProperty(MappedDeviceHealthLastPingProperty original) : base(original)
        {
        }
    }
}
