using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// MappedNetworkInterfaceFeature
    /// </summary>
    public record MappedNetworkInterfaceFeature : MappedResponse<IPayload, Exception>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MappedNetworkInterfaceFeature"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedNetworkInterfaceFeature(Guid requestorId, IPayload result) : base(requestorId, result)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedNetworkInterfaceFeature"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="error">The error.</param>
        public MappedNetworkInterfaceFeature(Guid requestorId, Exception error) : base(requestorId, error)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Yields "MappedNetworkInterfaceFeature { RequestorId = ..., Response = ... }". The
            // hard-coded name must change with any rename of the type.
            var builder = new StringBuilder();
            builder.Append("MappedNetworkInterfaceFeature");
            builder.Append(" { ");
            // The base PrintMembers always reports true, so the trailing space is always written.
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
            // There is nothing to add, so the text is exactly the inherited RequestorId and
            // Response.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash comes from the base and includes EqualityContract, the requestor id and the
            // result.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedNetworkInterfaceFeature? other)
        {
            // The same instance returns true immediately. Otherwise the base requires the same
            // runtime type, id and result, and false for null.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedNetworkInterfaceFeature"/> class.
        /// </summary>
        /// <param name="original">The MappedNetworkInterfaceFeature instance to copy.</param>
        protected MappedNetworkInterfaceFeature(MappedNetworkInterfaceFeature original) : base(original)
        {
        }
    }
}
