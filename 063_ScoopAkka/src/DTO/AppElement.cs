using Scoop.Akka.DTO.Interface;

namespace Scoop.Akka.DTO
{
    /// <summary>
    /// Represents an element of an application with details like name and Version.
    /// </summary>
    public record AppElement : IAppElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppElement"/> class.
        /// </summary>
        /// <param name="name">The name of the application element.</param>
        /// <param name="version">The version of the application element.</param>
        public AppElement(string name, string version)
        {
            // Both values are set only here and never change after creation; neither argument is
            // checked, so a null is kept exactly as given.
            this.Name = name;
            this.Version = version;
        }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the version of the application.
        /// </summary>
        public string Version { get; }
    }
}
