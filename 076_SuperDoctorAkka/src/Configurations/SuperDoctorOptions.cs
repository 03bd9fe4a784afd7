using Microsoft.Extensions.Options;
using System.Text;

namespace SuperDoctor.Akka.Configurations;

/// <summary>
/// Options for Configuration.
/// It is necessary to add the configuration's file into the project:
/// <code>
/// 
/// "SuperDoctor": {
///		"LogFile": {
///			"Path": "path-to-log-folder"
///		},
///  }
///  
/// </code>
/// </summary>
public class SuperDoctorOptions
{
    /// <summary>
    /// Name of the section for the options.
    /// </summary>
    public static string Options = "SuperDoctor";

    /// <summary>
    /// Options for LogFile.
    /// </summary>
    public LogFileOptions? LogFile { get; set; }
}

/// <summary>
/// Options for the Log File.
/// </summary>
public class LogFileOptions
{
    /// <summary>
    /// Gets or sets the path.
    /// </summary>
    public string Path { get; set; } = default!;

    /// <summary>
    /// Gets or sets the interval between the update of SuperDoctor's file log.
    /// </summary>
    public int UpdateIntervalSeconds { get; set; }
}

/// <summary>
/// Validates the options from the appsettings input file.
/// Any failure will stop the application.
/// </summary>
public class ValidateSuperDoctorOptions : IValidateOptions<SuperDoctorOptions>
{
    /// <summary>
    /// Validate Options from appsettings.json.
    /// </summary>
    /// <param name="name">Options name</param>
    /// <param name="options">Current Options</param>
    /// <returns>Validation result</returns>
    public ValidateOptionsResult Validate(string? name, SuperDoctorOptions options)
    {
        var errors = new StringBuilder();
        // The name argument is ignored, so every named instance of these options is checked by the
        // same rules.
        if (options.LogFile == null)
        {
            errors.AppendLine("Argument LogFile is missing");
        }
        else
        {
            // Path is checked only when LogFile exists, so at most one error is reported. A
            // whitespace-only path counts as missing.
            if (string.IsNullOrWhiteSpace(options.LogFile.Path))
            {
                errors.AppendLine("Argument Path is missing, empty or only whitespaces");
            }
        }

        // UpdateIntervalSeconds is not checked here, so a zero or negative interval passes
        // validation.
        if (errors.Length > 0)
        {
            return ValidateOptionsResult.Fail(errors.ToString());
        }

        return ValidateOptionsResult.Success;
    }
}
