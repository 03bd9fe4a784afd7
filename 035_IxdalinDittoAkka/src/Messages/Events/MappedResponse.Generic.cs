using System;
using System.Collections.Generic;
using System.Text;
using Ixdalin.Foundation;

namespace Ixdalin.Ditto.Akka.Messages.Events
{
    /// <summary>
    /// Mapped Response
    /// </summary>
    public record MappedResponse<TOk, TError>
    {
        /// <summary>
        /// Both fields are readonly and set only in constructors, so an instance never changes
        /// after it is built.
        /// </summary>
        private readonly Guid _requestorId;
        private readonly Result<TOk, TError> _feature;

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedResponse{TOk, TError}"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="feature">The feature.</param>
        public MappedResponse(Guid requestorId, Result<TOk, TError> feature)
        {
            // Every public constructor ends here. The result and error overloads first wrap their
            // argument with Result.Ok or Result.Error, so Response always holds exactly one of the
            // two.
            _requestorId = requestorId.ThrowIfNull(nameof(requestorId));
            _feature = feature.ThrowIfNull(nameof(feature));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedResponse{TOk, TError}"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="result">The result.</param>
        public MappedResponse(Guid requestorId, TOk result) : this(requestorId, Result.Ok<TOk, TError>(result)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedResponse{TOk, TError}"/> class.
        /// </summary>
        /// <param name="requestorId">The requestor identifier.</param>
        /// <param name="error">The error.</param>
        public MappedResponse(Guid requestorId, TError error) : this(requestorId, Result.Error<TOk, TError>(error)) { }

        /// <summary>
        /// Gets the requestor identifier.
        /// </summary>
        public Guid RequestorId => _requestorId;

        /// <summary>
        /// Gets the response.
        /// </summary>
        public Result<TOk, TError> Response => _feature;

        /// <summary>
        /// Returns a string that represents the current record.
        /// </summary>
        public override string ToString()
        {
            // Derived records override this method, so "MappedResponse" is printed only for a base
            // instance. Type arguments are never shown.
            var builder = new StringBuilder();
            builder.Append("MappedResponse");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        /// <inheritdoc />
        protected virtual bool PrintMembers(StringBuilder builder)
        {
            // This text is what every derived ToString shows between the braces, because the
            // derived records only delegate here.
            builder.Append("RequestorId = ");
            builder.Append(this.RequestorId.ToString());
            builder.Append(", Response = ");
            builder.Append(this.Response.ToString());
            // This always returns true, so ToString always writes a space before the closing
            // brace.
            return true;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // This must use the same fields as Equals, in the order contract, id, result. For
            // example, a contract hash of 0, an id hash of 1 and a result hash of 0 give (0 ×
            // -1521134295 + 1) × -1521134295 + 0 = -1521134295. In the default unchecked context,
            // larger products wrap instead of throwing.
            return (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295
                    + EqualityComparer<Guid>.Default.GetHashCode(_requestorId)
                ) * -1521134295
                + EqualityComparer<Result<TOk, TError>>.Default.GetHashCode(_feature);
        }

        /// <inheritdoc />
        public virtual bool Equals(MappedResponse<TOk, TError>? other)
        {
            // EqualityContract keeps two different derived records unequal even when they have the
            // same id and result. Result is compared through its own Equals, and null gives false.
            return ReferenceEquals(this, other) || other is not null && this.EqualityContract == other.EqualityContract && EqualityComparer<Guid>.Default.Equals(_requestorId, other._requestorId) && EqualityComparer<Result<TOk, TError>>.Default.Equals(_feature, other._feature);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedResponse{TOk, TError}"/> class.
        /// </summary>
        /// <param name="original">The MappedResponse instance to copy.</param>
        protected MappedResponse(MappedResponse<TOk, TError> original)
        {
            // with-expressions reach this constructor. It copies the fields directly, so the
            // checks in the main constructor are not run again.
            _requestorId = original._requestorId;
            _feature = original._feature;
        }
    }
}
