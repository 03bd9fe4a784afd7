/*
 * Plain settings holder with one alias and three string lists, checked by
 * ValidateComponentsOptions; Options holds the name "Components".
 */
namespace InstallationDomain.Akka.Features.SoftwareComponents.Configurations;

public class ComponentsOptions
{
    public static string Options = "Components";

    public string SystemManagementAlias { get; set; }

    public IList<string> SystemManagementInstaller { get; set; }

    public IList<string> AcceptedPublishers { get; set; }

    public IList<string> WellKnowComponents { get; set; }
}
