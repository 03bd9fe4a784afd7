/*
 * Asks for one component's manifest file to be validated, optionally in a given manifests folder.
 */
using System;

namespace Scoop.Akka.Messages.Commands
{
    [Serializable]
    public class ValidateManifests
    {
        public ValidateManifests(string manifestsPath, string componentName)
        {
            ManifestsPath = manifestsPath;
            ComponentName = componentName;
        }

        /// <summary>
        /// An empty path makes the handler use its configured manifest folder.
        /// </summary>
        public ValidateManifests(string componentName) : this(string.Empty, componentName) { }

        /// <summary>
        /// The Scoop manifests path.
        /// </summary>
        public string ManifestsPath { get; }

        /// <summary>
        /// The component name.
        /// </summary>
        public string ComponentName { get; }
    }
}
