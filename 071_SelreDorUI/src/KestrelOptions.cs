namespace SelreDor.UI;

using Microsoft.Extensions.Options;

/// <summary>
/// The web server's settings section ("Kestrel", which Kestrel itself reads for its endpoints).
/// </summary>
public class KestrelOptions
{
    public const string Options = "Kestrel";
}

public class ValidateKestrelOptions : IValidateOptions<KestrelOptions>
{
    public ValidateOptionsResult Validate(string? name, KestrelOptions options) =>
        options is null ? ValidateOptionsResult.Fail($"{KestrelOptions.Options} settings are missing.") : ValidateOptionsResult.Success;
}
