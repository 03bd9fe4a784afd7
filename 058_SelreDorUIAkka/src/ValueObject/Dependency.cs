/*
 * Version range with optional bounds; Validate accepts versions inside the inclusive range, so
 * bounds 1.2 and 2.0 accept 2.0 but reject 2.0.1.
 */
namespace SelreDor.UI.Akka.ValueObject;

public record Dependency
{
    public System.Version MinimumVersion { get; set; }

    public System.Version MaximumVersion { get; set; }

    public bool Validate(System.Version version)
    {
        if (this.MinimumVersion != null && version < this.MinimumVersion)
        {
            return false;
        }

        if (this.MaximumVersion != null && version > this.MaximumVersion)
        {
            return false;
        }

        return true;
    }
}
