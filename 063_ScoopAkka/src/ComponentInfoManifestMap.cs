/*
 * Translates between component-info key names and Scoop manifest JSON keys in both directions, so
 * manifest fields can be looked up by manifest name and then renamed back.
 */
namespace Scoop.Akka;


public static class ComponentInfoManifestMap
{
    /// <summary>
    /// Any key outside the five listed maps to null despite the non-nullable return type; for
    /// example "Foo" gives null.
    /// </summary>
    public static string ToManifestValue(string configInfoValue)
        => configInfoValue switch
        {
            "CliExecutable" => "bin",
            "Version" => "version",
            "PreInstallDepends" => "pre-install-dependencies",
            "PostInstallDepends" => "post-install-dependencies",
            "Reboot" => "reboot",
            _ => null!,
        };

    public static string ToComponentInfoValue(string manifestValue)
        => manifestValue switch
        {
            "bin" => "CliExecutable",
            "version" => "Version",
            "pre-install-dependencies" => "PreInstallDepends",
            "post-install-dependencies" => "PostInstallDepends",
            "reboot" => "Reboot",
            _ => null!,
        };
}
