/*
 * Holds the components settings, which are a system management alias, installer names, accepted
 * publishers and well-known components, and validates them through the options framework's
 * IValidateOptions hook. The validator runs every check before it answers, so one failed
 * validation lists all problems together rather than stopping at the first. A text field fails
 * when it is null, empty or whitespace. Each list fails when it is null, and every blank entry
 * inside a non-null list adds a line of its own.
 */
using System.Collections.Generic;
using System.Text;
using Ixdalin.Foundation.Collections.Generic;
using Microsoft.Extensions.Options;

namespace InstallationDomain.Akka;

public class ComponentsOptions {
    /// <summary>
    /// Static and not readonly, so one value is shared by every instance and can be reassigned at
    /// run time.
    /// </summary>
    public static string Options = "Components";

    /// <summary>
    /// SystemManagement Alias (commander, executor, cluster).
    /// </summary>
    public string SystemManagementAlias { get; set; }

    /// <summary>
    /// System Management Msi File Name or Path.
    /// </summary>
    public IList<string> SystemManagementInstaller { get; set; }

    /// <summary>
    /// System Management Publisher Name.
    /// </summary>
    public IList<string> AcceptedPublishers { get; set; }

    /// <summary>
    /// Well Known Component.
    /// </summary>
    public IList<string> WellKnowComponents { get; set; }
}

public class ValidateComponentsOptions : IValidateOptions<ComponentsOptions> {
    /// <summary>
    /// The name argument is never read, so every named options instance is validated the same way.
    /// </summary>
    public ValidateOptionsResult Validate(string name, ComponentsOptions options) {
        var failure = new StringBuilder();

        if (string.IsNullOrWhiteSpace(options.SystemManagementAlias)) {
            failure.AppendLine("Argument SystemManagementAlias is missing, empty or only whitespaces");
        }

        // A null list adds one line and skips its entry checks. An empty list is not null and has
        // no entries to test, so it passes.
        if (options.SystemManagementInstaller == null) {
            failure.AppendLine("Argument SystemManagementInstaller is missing.");
        }
        else {
            // The lambda appends one line for each blank entry it receives. For example, ["x.msi",
            // " ", ""] yields two identical lines.
            options.SystemManagementInstaller.ForEach(
                installerName => {
                    if (string.IsNullOrWhiteSpace(installerName)) {
                        failure.AppendLine("Argument SystemManagementInstaller is missing, empty or only whitespaces");
                    }
                });
        }

        if (options.AcceptedPublishers == null) {
            failure.AppendLine("Argument AcceptedPublishers is missing.");
        }
        else {
            options.AcceptedPublishers.ForEach(
                publisher => {
                    if (string.IsNullOrWhiteSpace(publisher)) {
                        failure.AppendLine("Argument AcceptedPublishers is missing, empty or only whitespaces");
                    }
                });
        }

        if (options.WellKnowComponents == null) {
            failure.AppendLine("Argument WellKnowComponents is missing.");
        }
        else {
            var wellKnowComponents = options.WellKnowComponents;
            wellKnowComponents.ForEach(
                publisher => {
                    if (string.IsNullOrWhiteSpace(publisher)) {
                        failure.AppendLine("Argument WellKnowComponents is missing, empty or only whitespaces");
                    }
                });
        }

        // All collected lines become one Fail message. With none collected, the shared Success
        // result is returned.
        return failure.Length > 0 ? ValidateOptionsResult.Fail($"{failure}") : ValidateOptionsResult.Success;
    }
}
