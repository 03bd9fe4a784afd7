/*
 * Holds one network drive mapping as a mutable record; equality compares Id, Path, Username and
 * DriveLetter.
 */
using System;

namespace SelreDor.UI.NetworkFolders.Abstractions.DTOs
{
    public sealed record NetworkDriveDto
    {
        public NetworkDriveDto(Guid id, string path, string username, string driveLetter)
        {
            // Assigns all four properties, so arguments here, null included, replace the
            // string.Empty initializers.
            Id = id;
            Path = path;
            Username = username;
            DriveLetter = driveLetter;
        }

        public Guid Id { get; set; }

        public string Path { get; set; } = string.Empty;

        public string Username { get; set; } = string.Empty;

        public string DriveLetter { get; set; } = string.Empty;
    }
}
