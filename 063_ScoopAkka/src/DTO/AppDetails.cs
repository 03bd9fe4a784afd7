using Scoop.Akka.DTO.Interface;

namespace Scoop.Akka.DTO
{
    /// <summary>
    /// Represents the details of an application including its name and other infos.
    /// </summary>
    public record AppDetails : IAppDetails
    {
        /// <summary>
        /// Set once in the constructor; the one-argument form leaves owner and version as empty
        /// strings, which ScoopInfoActor uses for an application it did not find.
        /// </summary>
        private readonly string _owner;
        private readonly string _name;
        private readonly string _version;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppDetails"/> class.
        /// </summary>
        /// <param name="name">The name of the application.</param>
        public AppDetails(string name, string version, string owner)
        {
            // Parameter order is name, version, owner; swapping the two trailing strings still
            // compiles without error.
            this._name = name;
            this._version = version;
            this._owner = owner;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppDetails"/> class.
        /// </summary>
        public AppDetails(string Name) : this(Name, string.Empty, string.Empty) { }

        /// <summary>
        /// Gets the bucket owner of this application.
        /// </summary>
        public string Owner
        {
            get { return this._owner; }
        }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Gets the version of the application.
        /// </summary>
        public string Version
        {
            get { return this._version; }
        }
    }
}
