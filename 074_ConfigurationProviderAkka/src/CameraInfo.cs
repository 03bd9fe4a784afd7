using System.Diagnostics.CodeAnalysis;

namespace ConfigurationProvider.Akka
{
    /// <summary>
    /// Holds information about cameras provided by <see cref="ICameraConfigurationProvider"/> or in the configuration.
    /// </summary>
    public sealed record CameraInfo
    {
        /// <param name="id">Camera Id.</param>
        public CameraInfo(string id)
        {
            // Only the id is set; URL, Username and Password stay null.
            Id = id;
        }

        /// <param name="id">Camera Id.</param>
        /// <param name="url">Camera's URL.</param>
        /// <param name="username">Camera username.</param>
        /// <param name="password">Password.</param>
        public CameraInfo(string id, string? url, string? username, char[]? password)
        {
            Id = id;
            URL = url;
            Username = username;
            // The array reference is stored as passed, so later changes the caller makes to it
            // show through here.
            Password = password;
        }

        public string Id { get; set; }

        public string? URL { get; set; }

        public string? Username { get; set; }

        public char[]? Password { get; set; }
    }
}
