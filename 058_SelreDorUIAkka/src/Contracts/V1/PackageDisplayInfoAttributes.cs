namespace SelreDor.UI.Akka.Contracts.V1;

/// <summary>
/// Same JSON shape and conversion as a V1 package description.
/// </summary>
internal partial record PackageDisplayInfoAttributes
    : PackageDescriptionAttributes;
