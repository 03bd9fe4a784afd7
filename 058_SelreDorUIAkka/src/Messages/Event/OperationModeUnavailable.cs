/*
 * Immutable event record naming an operation mode that cannot be used, identified by its display
 * name, version and full path.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    using global::System;
    using Ixdalin.Foundation;

    public record OperationModeUnavailable
    {
        public OperationModeUnavailable(string displayName, string version, string fullPath)
        {
            // Each argument passes through ThrowIfNullOrEmpty, and the value it returns is what
            // gets stored.
            this.DisplayName = displayName.ThrowIfNullOrEmpty();
            this.Version = version.ThrowIfNullOrEmpty();
            this.FullPath = fullPath.ThrowIfNullOrEmpty();
        }

        public string DisplayName { get; }
        public string Version { get; }
        public string FullPath { get; }

    }
}
