using System;
using System.Text;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// MappedSoftwareUpdatableInstalledDependenciesProperty
    /// </summary>
    public record MappedSoftwareUpdatableInstalledDependenciesProperty : MappedResponse<IPayload, Exception>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableInstalledDependenciesProperty"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedSoftwareUpdatableInstalledDependenciesProperty(Guid requestorId, IPayload result) : base(requestorId, result)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableInstalledDependenciesProperty"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="error">The error.</param>
        public MappedSoftwareUpdatableInstalledDependenciesProperty(Guid requestorId, Exception error) : base(requestorId, error)
        {
        }

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Produces "MappedSoftwareUpdatableInstalledDependenciesProperty { RequestorId = ...,
            // Response = ... }". The long name is hard-coded and must be updated on a rename.
            var builder = new StringBuilder();
            builder.Append("MappedSoftwareUpdatableInstalledDependenciesProperty");
            builder.Append(" { ");
            // The base always returns true here, so a space is always appended before the closing
            // brace.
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
            // No members are declared, so the printed members are exactly the inherited id and
            // result.
            return base.PrintMembers(builder);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The base combines EqualityContract, the requestor id and the result, so this type's
            // hash differs in input from sibling records.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedSoftwareUpdatableInstalledDependenciesProperty? other)
        {
            // The same instance returns true immediately. Otherwise equality needs the same
            // runtime type, id and result, and null returns false.
            return ReferenceEquals(this, other) || base.Equals(other);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedSoftwareUpdatableInstalledDependenciesProperty"/> class.
        /// </summary>
        /// <param name="original">The MappedSoftwareUpdatableInstalledDependenciesProperty instance to copy.</param>
        protected MappedSoftwareUpdatableInstalledDependenciesProperty(MappedSoftwareUpdatableInstalledDependenciesProperty original) : base(original)
        {
        }
    }
}
