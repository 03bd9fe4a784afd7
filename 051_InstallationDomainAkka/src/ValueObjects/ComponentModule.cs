/*
 * Immutable value that pairs a component name with its version string, compared by value.
 */
namespace InstallationDomain.Akka.ValueObjects;

public record ComponentModule(string ComponentName, string ComponentVersion);
