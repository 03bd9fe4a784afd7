/*
 * Reply to the software-updatable operation query. One constructor carries a read-only result
 * dictionary keyed by string and the other carries an exception, and both forward their value to
 * the DigitalTwinInfo base.
 */
using System;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Foundation.Domain;

namespace SharedDomain.Messages.Queries
{
    public record SoftwareUpdatableOperationInfo : DigitalTwinInfo<ReadOnlyDictionary<string, object>, Exception>
    {
        public SoftwareUpdatableOperationInfo(ReadOnlyDictionary<string, object> result) : base(result)
        {
        }

        public SoftwareUpdatableOperationInfo(Exception error) : base(error)
        {
        }
    }
}
