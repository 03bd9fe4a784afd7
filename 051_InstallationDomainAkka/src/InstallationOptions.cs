/*
 * Binds the installation settings, which are three components, each with a name and a service,
 * plus four timeouts, and validates them through the options framework's IValidateOptions hook.
 * ValidateInstallationOptions runs every check and gathers all problems into one failure message.
 * EssentialComponents is not bound because it has no setter. It builds a fresh seven-entry list on
 * each read, so changes made to a returned list are lost on the next read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Extensions.Options;

namespace InstallationDomain.Akka;

/// <summary>
/// Unset components stay null and unset timeouts stay TimeSpan.Zero. The validator reports both
/// cases.
/// </summary>
public class InstallationOptions {
    /// <summary>
    /// Static and not readonly, so one value is shared by every instance and can be reassigned at
    /// run time.
    /// </summary>
    public static string Options = "Installation";

    /// <summary>
    /// Commander Component.
    /// </summary>
    public Component Commander { get; set; }

    /// <summary>
    /// Executor Component.
    /// </summary>
    public Component Executor { get; set; }

    /// <summary>
    /// Cloud Connector Component.
    /// </summary>
    public Component CloudConnector { get; set; }

    /// <summary>
    /// Essential components.
    /// </summary>
    public IList<string> EssentialComponents => new List<string> {
        "sudo",
        "scoop",
        "selredor-install-validation",
        "selredor-self-update-validation",
        "mosquitto",
        "selredor-commander",
        "selredor-executor"
    };

    /// <summary>
    /// Mini Timeout.
    /// </summary>
    public TimeSpan MinimumTimeout { get; set; }

    /// <summary>
    /// Max Timeout.
    /// </summary>
    public TimeSpan MaximumTimeout { get; set; }

    /// <summary>
    /// Default Timeout.
    /// </summary>
    public TimeSpan DefaultTimeout { get; set; }

    /// <summary>
    /// Start Service Timeout.
    /// </summary>
    public TimeSpan StartServiceTimeout { get; set; }
}

/// <summary>
/// Shared shape for the Commander, Executor and CloudConnector settings. The validator requires
/// both Name and Service to be non-blank on each one.
/// </summary>
public class Component {
    /// <summary>
    /// Component Name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Component Service Name.
    /// </summary>
    public string Service { get; set; }
}

public class ValidateInstallationOptions : IValidateOptions<InstallationOptions> {
    /// <summary>
    /// The name argument is never read, so every named options instance is validated the same way.
    /// </summary>
    public ValidateOptionsResult Validate(string name, InstallationOptions options) {
        var failure = new StringBuilder();

        // A null component adds exactly one line and skips its Name and Service checks. A present
        // one can add up to two lines.
        if (options.Commander == null) {
            failure.AppendLine("Argument Commander is missing.");
        } else {
            if (string.IsNullOrWhiteSpace(options.Commander.Name)) {
                failure.AppendLine("Argument Name is missing, empty or only whitespaces");
            }

            if (string.IsNullOrWhiteSpace(options.Commander.Service)) {
                failure.AppendLine("Argument Service is missing, empty or only whitespaces");
            }
        }

        if (options.Executor == null) {
            failure.AppendLine("Argument Executor is missing.");
        } else {
            if (string.IsNullOrWhiteSpace(options.Executor.Name)) {
                failure.AppendLine("Argument Name is missing, empty or only whitespaces");
            }

            if (string.IsNullOrWhiteSpace(options.Executor.Service)) {
                failure.AppendLine("Argument Service is missing, empty or only whitespaces");
            }
        }

        if (options.CloudConnector == null) {
            failure.AppendLine("Argument CloudConnector is missing.");
        } else {
            if (string.IsNullOrWhiteSpace(options.CloudConnector.Name)) {
                failure.AppendLine("Argument Name is missing, empty or only whitespaces");
            }

            if (string.IsNullOrWhiteSpace(options.CloudConnector.Service)) {
                failure.AppendLine("Argument Service is missing, empty or only whitespaces");
            }
        }

        // Only an exact TimeSpan.Zero fails here. A negative span passes, and the four timeouts
        // are not compared with one another.
        if (options.MinimumTimeout.Equals(TimeSpan.Zero)) {
            failure.AppendLine("Argument MinimumTimeout cannot be zero.");
        }

        if (options.MaximumTimeout.Equals(TimeSpan.Zero)) {
            failure.AppendLine("Argument MaximumTimeout cannot be zero.");
        }

        if (options.DefaultTimeout.Equals(TimeSpan.Zero)) {
            failure.AppendLine("Argument DefaultTimeout cannot be zero.");
        }

        if (options.StartServiceTimeout.Equals(TimeSpan.Zero)) {
            failure.AppendLine("Argument StartServiceTimeout cannot be zero.");
        }

        // All collected lines are joined into one Fail message. With none collected, the shared
        // Success result is returned.
        return failure.Length > 0 ? ValidateOptionsResult.Fail($"{failure}") : ValidateOptionsResult.Success;
    }
}
