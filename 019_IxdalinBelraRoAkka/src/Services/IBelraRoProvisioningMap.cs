/*
 * Contract for decoding raw byte content into string-keyed dictionaries for a given set of keys,
 * and for producing the identification request payload; failures are returned as Result errors,
 * not thrown.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka.Services
{
    public interface IBelraRoProvisioningMap
    {
        Result<byte[], Exception> MapRequestInfo();

        Result<IDictionary<string, object>, Exception> MapConnectionInfo(byte[] content, IReadOnlyCollection<string> keys);

        Result<IDictionary<string, object>, Exception> MapProvisioningInfo(byte[] content, IReadOnlyCollection<string> keys);
    }
}
