/*
 * Holds a licence's raw JSON text and turns it on demand into the details DTO by deserializing the
 * payload classes and copying their fields in constructor order.
 */
using System;
using DIP.Akka.Features.GARTEVO.DTO;
using DIP.Akka.Features.GARTEVO.Payloads;
using Newtonsoft.Json;

namespace DIP.Akka.Features.GARTEVO.ValueObject;

public class GARTEVOLicense
{
    public GARTEVOLicense(string content)
    {
        ArgumentNullException.ThrowIfNull(content);
        Content = content;
    }

    public string Content { get; set; }

    public GARTEVOLicenseDetails CreateDTO()
    {
        // Parsing happens on every call and reads through SoftwareVersion and OemInformation, so
        // the JSON is expected to contain both nested objects.
        var payload = JsonConvert.DeserializeObject<GARTEVOLicensePayload>(Content);
        return new GARTEVOLicenseDetails(
            payload.LockingCode,
            payload.ProductFamily,
            payload.ProductSubFamily,
            payload.SoftwareVersion.Major,
            payload.SoftwareVersion.Minor,
            payload.SoftwareVersion.Build,
            payload.SoftwareVersion.Revision,
            payload.SoftwareVersion.MajorRevision,
            payload.SoftwareVersion.MinorRevision,
            payload.OemInformation.Manufacturer,
            payload.OemInformation.Model);
    }
}
