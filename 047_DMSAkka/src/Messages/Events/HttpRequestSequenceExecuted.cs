/*
 * Carries the outcome of a run of HTTP requests for one requester. Each entry is either a response
 * or an error, kept in the order the caller supplied. Equality compares the responses as a
 * sequence plus the requester id, while the hash is derived from the responses alone and cached.
 */
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DMS.Akka.Messages.Events
{
    /// <summary>
    /// Event raised once all Http requests are executed
    /// </summary>
    [Serializable]
    public sealed class HttpRequestSequenceExecuted : IEquatable<HttpRequestSequenceExecuted>
    {
        /// <summary>
        /// Filled once by ToArray in the constructor, so a lazily evaluated source is read a single
        /// time and not re-run on each access.
        /// </summary>
        private readonly Result<HttpResponse, HttpError>[] _responses;
        private int _hashCode = 0;

        public HttpRequestSequenceExecuted(
            Guid requesterId,
            IEnumerable<Result<HttpResponse, HttpError>> responses)
        {
            this.RequesterId = requesterId;
            this._responses = responses.ToArray();
        }

        public IEnumerable<Result<HttpResponse, HttpError>> Responses => _responses;

        public Guid RequesterId { get; }

        // Manual methods are used, due to the collection items
        public override bool Equals(object? obj)
        {
            return this.Equals(obj as HttpRequestSequenceExecuted);
        }

        public bool Equals([AllowNull] HttpRequestSequenceExecuted other)
        {
            return other is not null
                && this.Responses.IsEqualTo(other.Responses)
                && this.RequesterId.Equals(other.RequesterId);
        }

        public override int GetHashCode()
        {
            // Zero doubles as "not yet computed", so a hash that really is zero is recomputed on
            // every call. Leaving RequesterId out of the hash still keeps equal objects on equal
            // hashes.
            if (this._hashCode == 0)
            {
                this._hashCode = Ixdalin.Foundation.HashCode.FromObjects(this.Responses);
            }
            return _hashCode;
        }
    }
}
