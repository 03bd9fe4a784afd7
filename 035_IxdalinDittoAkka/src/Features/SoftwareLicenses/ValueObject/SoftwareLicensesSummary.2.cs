/*
 * Reduces a sequence of license details to its first entry and maps it into the nested
 * SoftwareLicenseData shape. CreatePayload then wraps that shape in a SoftwareLicensePayload and
 * converts it to a JObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.DTOs;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Features.SoftwareLicenses.ValueObject
{
    internal sealed class SoftwareLicensesSummary : IPayload<JObject>, IPayloadObject<SoftwareLicenseData>
    {
        public SoftwareLicensesSummary(IEnumerable<SoftwareLicenseDetails> softwareLicenses)
        {
            ArgumentNullException.ThrowIfNull(softwareLicenses, nameof(softwareLicenses));

            // Only the first license is kept, so three input licenses yield a payload for the
            // first one alone, and an empty sequence leaves this property null.
            SoftwareLicenses = softwareLicenses.FirstOrDefault();
        }

        [JsonProperty("softwareLicenses")]
        public SoftwareLicenseDetails? SoftwareLicenses { get; }

        public JObject CreatePayload()
        {
            return new SoftwareLicensePayload(CreatePayloadObject()).ToJObject();
        }
        
        public SoftwareLicenseData CreatePayloadObject()
        {
            return BuildPayloadObject();
        }
        

        private SoftwareLicenseData BuildPayloadObject()
        {
            return new SoftwareLicenseData()
            {
                LockingCode = SoftwareLicenses.LockingCode,
                ProductFamily     = SoftwareLicenses.ProductFamily,
                ProductSubFamily  = SoftwareLicenses.ProductSubFamily,
                SoftwareVersion = new SoftwareVersion(){Major = SoftwareLicenses.Major, Minor = SoftwareLicenses.Minor, Patch = SoftwareLicenses.Patch,Build  = SoftwareLicenses.Build },
                OEMInformation = new OEMInformation(){Manufacturer =SoftwareLicenses.Manufacturer, Model = SoftwareLicenses.Model}
                 
            };
        }
    }
}
