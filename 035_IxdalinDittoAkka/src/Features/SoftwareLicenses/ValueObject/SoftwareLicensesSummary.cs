namespace Ixdalin.Ditto.Akka.Features.SoftwareLicenses.ValueObject;

using System;
using System.Collections.Generic;
using System.Linq;

using global::Akka.Util.Internal;

using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.DTOs;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Value object for the software licenses summary.
/// </summary>
internal sealed class SoftwareLicensesSummary : IPayload<JObject>, IPayloadObject<IEnumerable<SoftwareLicenseData>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SoftwareLicensesSummary"/> class.
    /// </summary>
    /// <param name="licenses">The software licenses details.</param>
    public SoftwareLicensesSummary(IEnumerable<SoftwareLicenseDetails> licenses)
    {
        // A null collection throws here. A null element inside it throws a NullReferenceException
        // when its fields are read.
        ArgumentNullException.ThrowIfNull(licenses);

        // The input is copied once at construction, so later changes to the source collection do
        // not affect the payload.
        Licenses = [];
        licenses.ForEach(license => Licenses.Add(new SoftwareLicense
        {
            LockingCode = license.LockingCode,
            ProductFamily = license.ProductFamily,
            ProductSubFamily = license.ProductSubFamily,
            Manufacturer = license.Manufacturer,
            Model = license.Model,
            Major = license.Major,
            Minor = license.Minor,
            Patch = license.Patch,
            Build = license.Build
        }));
    }

    /// <summary>
    /// Gets the software licenses.
    /// </summary>
    public IList<SoftwareLicense> Licenses { get; }

    /// <summary>
    /// Creates the payload for the software software licenses.
    /// </summary>
    /// <returns>The software licenses payload.</returns>
    public JObject CreatePayload()
    {
        // ToArray runs the lazy builder once, and the SoftwareLicenseData array is passed in as
        // the DittoDataType array. With no licenses the payload still carries an empty licenses
        // array.
        var licences = CreatePayloadObject().ToArray();
        // Null fields, such as a missing Model, are left out of the JSON rather than written as
        // null.
        return new SoftwareLicensesPayload(licences).ToJObject(NullValueHandling.Ignore);
    }

    /// <summary>
    /// Creates the payload object (list of <see cref="SoftwareLicenseData"/>) for the software licenses.
    /// </summary>
    /// <returns>Collection of <see cref="SoftwareLicenseData"/>.</returns>
    public IEnumerable<SoftwareLicenseData> CreatePayloadObject()
    {
        // With no licenses the result is empty rather than an error, so CreatePayload always
        // yields a payload.
        if (SoftwareLicensesAreValid())
        {
            return BuildPayloadObject();
        }

        IEnumerable<SoftwareLicenseData> payloadObject = [];
        return payloadObject;
    }

    /// <summary>
    /// Tries to create the payload object (list of <see cref="SoftwareLicenseData"/>) for the software licenses.
    /// </summary>
    /// <param name="payloadObject">The payload object (list of <see cref="SoftwareLicenseData"/>) (out parameter).</param>
    /// <returns>True -> The parsing succeeded false otherwise. The <paramref name="payloadObject"/> will contain a valid payload in case of parsing succeeded.</returns>
    public bool TryCreatePayloadObject(out IEnumerable<SoftwareLicenseData> payloadObject)
    {
        // Set before the try so the out value is an empty sequence on every false return.
        payloadObject = [];
        try
        {
            // False when there are no licenses. Unlike CreatePayloadObject, an empty list is
            // treated as a failure here.
            if (!SoftwareLicensesAreValid())
            {
                return false;
            }

            payloadObject = BuildPayloadObject();
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Lazy iterator: each enumeration creates new objects from the current Licenses. Version parts
    /// are grouped under SoftwareVersion and manufacturer and model under OEMInformation.
    /// </summary>
    private IEnumerable<SoftwareLicenseData> BuildPayloadObject()
    {
        foreach (var license in Licenses)
        {
            yield return new SoftwareLicenseData
            {
                LockingCode = license.LockingCode,
                ProductFamily = license.ProductFamily,
                ProductSubFamily = license.ProductSubFamily,
                SoftwareVersion = new SoftwareVersion
                {
                    Major = license.Major,
                    Minor = license.Minor,
                    Patch = license.Patch,
                    Build = license.Build
                },
                OEMInformation = new OEMInformation
                {
                    Manufacturer = license.Manufacturer,
                    Model = license.Model
                }
            };
        }
    }

    /// <summary>
    /// Valid means at least one license; the fields of each license are not checked.
    /// </summary>
    private bool SoftwareLicensesAreValid() => Licenses.Any();
}

/// <summary>
/// A software license held by <see cref="SoftwareLicensesSummary"/>.
/// </summary>
internal sealed class SoftwareLicense
{
    /// <summary>
    /// Gets the software license locking code for the licensed software.
    /// </summary>
    public string? LockingCode { get; init; }

    /// <summary>
    /// Gets the product family.
    /// </summary>
    public string? ProductFamily { get; init; }

    /// <summary>
    /// Gets the product sub family.
    /// </summary>
    public string? ProductSubFamily { get; init; }

    /// <summary>
    /// Gets the manufacturer name for the licensed software product.
    /// </summary>
    public string? Manufacturer { get; init; }

    /// <summary>
    /// Gets the model number for the licensed software product.
    /// </summary>
    public string? Model { get; init; }

    /// <summary>
    /// Gets the Major release and breaking changes.
    /// </summary>
    public string? Major { get; init; }

    /// <summary>
    /// Gets the Minor release and new features.
    /// </summary>
    public string? Minor { get; init; }

    /// <summary>
    /// Gets the Bug fixes and small changes.
    /// </summary>
    public string? Patch { get; init; }

    /// <summary>
    /// Gets the Build Number.
    /// </summary>
    public string? Build { get; init; }
}
