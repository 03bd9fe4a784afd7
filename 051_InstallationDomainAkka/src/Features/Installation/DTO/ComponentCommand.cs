using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace InstallationDomain.Akka.Features.Installation.DTO;

/// <summary>
///     Class to represent a component command
/// </summary>
/// <param name="Command">Command to execute</param>
/// <param name="Arguments">Arguments</param>
/// <param name="Component">Associated component</param>
[SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Json naming conventions")]
public record ComponentCommand(string Command, string Arguments, string Component);
