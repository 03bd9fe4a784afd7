/*
 * Serializable message that names a component and its extract path, with a static Topic equal to
 * the class name. The single-argument constructor sets ExtractPath to an empty string.
 */
using System;

namespace InstallationDomain.Akka.Messages.Commands
{
    [Serializable]
    public class ValidateMetadata
    {
        public static readonly string Topic = nameof(ValidateMetadata);

        public string ExtractPath { get; }

        public string ComponentName { get; }

        public ValidateMetadata(string extractPath, string componentName)
        {
            this.ExtractPath = extractPath;
            this.ComponentName = componentName;
        }

        public ValidateMetadata(string componentName)
        {
            this.ExtractPath = string.Empty;
            this.ComponentName = componentName;
        }
    }
}
