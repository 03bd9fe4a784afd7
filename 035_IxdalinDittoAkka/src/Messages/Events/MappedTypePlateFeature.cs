using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// MappedTypePlateFeature
    /// </summary>
    public record MappedTypePlateFeature : MappedResponse<IPayload, Exception>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MappedTypePlateFeature"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedTypePlateFeature(Guid requestorId, IPayload result) : base(requestorId, result)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedTypePlateFeature"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="cause">The cause.</param>
        public MappedTypePlateFeature(Guid requestorId, Exception cause) : base(requestorId, cause)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Produces "MappedTypePlateFeature { RequestorId = ..., Response = ... }". The name is
            // a hard-coded literal and must change with a rename.
            var builder = new StringBuilder();
            builder.Append("MappedTypePlateFeature");
            builder.Append(" { ");
            // The inherited PrintMembers always returns true, so the space before "}" is always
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
            // No members are declared, so the output is exactly the inherited RequestorId and
            // Response.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash includes EqualityContract through the base, so the runtime type is mixed in
            // with the id and the result.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedTypePlateFeature? other)
        {
            // The same instance returns true immediately. Otherwise the base compares runtime
            // type, id and result, and returns false for null.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedTypePlateFeature"/> class.
        /// </summary>
        /// <param name="original">The MappedTypePlateFeature instance to copy.</param>
        protected MappedTypePlateFeature(MappedTypePlateFeature original) : base(original)
        {
        }
    }
}
