/*
 * Validates ComponentsOptions through the Microsoft.Extensions.Options validation hook and reports
 * every problem, not just the first. A blank alias, a null list or any blank entry in one of the
 * three lists adds a line to one shared StringBuilder. An empty list passes. If anything was
 * added, all messages come back together as one failure; otherwise Success is returned.
 */
using System.Text;
using Ixdalin.Foundation.Collections.Generic;
using Microsoft.Extensions.Options;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Configurations;

public class ValidateComponentsOptions : IValidateOptions<ComponentsOptions>
{
    public ValidateOptionsResult Validate(string name, ComponentsOptions options)
    {
        var failure = new StringBuilder();

        if (string.IsNullOrWhiteSpace(options.SystemManagementAlias))
            failure.AppendLine("Argument SystemManagementAlias is missing, empty or only whitespaces");


        if (options.SystemManagementInstaller is null)
        {
            failure.AppendLine("Argument SystemManagementInstaller is missing.");
        }
        else
        {
            // ForEach comes from the imported collection extensions. Each blank entry adds its own
            // line, so two blank installers give two identical messages.
            options.SystemManagementInstaller.ForEach(installerName =>
            {
                if (string.IsNullOrWhiteSpace(installerName))
                    failure.AppendLine("Argument SystemManagementInstaller is missing, empty or only whitespaces");
            });
        }


        if (options.AcceptedPublishers is null)
        {
            failure.AppendLine("Argument AcceptedPublishers is missing.");
        }
        else
        {
            options.AcceptedPublishers.ForEach(publisher =>
            {
                if (string.IsNullOrWhiteSpace(publisher))
                    failure.AppendLine("Argument AcceptedPublishers is missing, empty or only whitespaces");
            });
        }


        if (options.WellKnowComponents is null)
        {
            failure.AppendLine("Argument WellKnowComponents is missing.");
        }
        else
        {
            options.WellKnowComponents.ForEach(publisher =>
            {
                if (string.IsNullOrWhiteSpace(publisher))
                    failure.AppendLine("Argument WellKnowComponents is missing, empty or only whitespaces");
            });
        }

        // Example: a null AcceptedPublishers plus a blank alias gives two lines in a single Fail
        // result.
        if (failure.Length > 0) return ValidateOptionsResult.Fail(failure.ToString());
        return ValidateOptionsResult.Success;
    }
}
