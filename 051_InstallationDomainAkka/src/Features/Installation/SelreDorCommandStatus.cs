/*
 * Lists four outcomes of a SelreDor command check, each with a value, a name and a Success flag
 * that is true only for VALID.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Features.Installation;

public class SelreDorCommandStatus : Enumeration
{
    public static readonly SelreDorCommandStatus UNKNOWN = new(0, nameof(UNKNOWN), false);
    public static readonly SelreDorCommandStatus VALID = new(1, nameof(VALID), true);
    public static readonly SelreDorCommandStatus METADATA_INVALID = new(2, nameof(METADATA_INVALID), false);
    public static readonly SelreDorCommandStatus ALREADY_INSTALLED = new(3, nameof(ALREADY_INSTALLED), false);

    public SelreDorCommandStatus() { }

    /// <summary>
    /// Private, so the four static fields are the only described instances. The parameterless
    /// constructor leaves Success false.
    /// </summary>
    SelreDorCommandStatus(int value, string name, bool success)
        : base(value, name)
    {
        Success = success.ThrowIfNull(nameof(success));
    }

    public bool Success { get; }
}
