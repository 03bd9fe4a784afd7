/*
 * Event carrying the results of a process sequence: each entry is either a ProcessExecuted or a
 * ProcessError, and the event is tagged with a requester Guid. Equality compares the event list
 * and the Guid. The hash is computed once and cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

using Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.Foundation.Akka.Events
{
    [System.Serializable]
    public class ProcessSequenceExecuted
            : IEquatable<ProcessSequenceExecuted>
    {
        private int _hashCode;

        public Guid RequesterId { get; }

        public List<Result<ProcessExecuted, ProcessError>> Events { get; }

        [JsonConstructor]
        public ProcessSequenceExecuted(Guid requesterId, List<Result<ProcessExecuted, ProcessError>> events)
        {
            RequesterId = requesterId;
            Events = events;
        }
        
        /// <summary>
        /// Without an id a fresh Guid is used, so two such events built from the same list are
        /// unequal.
        /// </summary>
        public ProcessSequenceExecuted(List<Result<ProcessExecuted, ProcessError>> events)
        {
            RequesterId = Guid.NewGuid(); ;
            Events = events;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as ProcessSequenceExecuted);
        }

        public bool Equals([AllowNull] ProcessSequenceExecuted other)
        {
            return other is not null && this.Events.IsEqualTo(other.Events) && RequesterId.Equals(other.RequesterId);
        }

        public override int GetHashCode()
        {
            // Zero marks the cache as empty, so a hash that comes out as 0 is recomputed on every
            // call.
            if (_hashCode == 0)
            {
                var hash = new System.HashCode();
                // A null list contributes nothing, and only the Guid is hashed.
                if (Events is not null)
                {
                    foreach (var item in Events)
                    {
                        hash.Add(item);
                    }
                }
                hash.Add(RequesterId);
                _hashCode = hash.ToHashCode();
            }

            return _hashCode;
        }
    }
}
