/*
 * Positional record for one folder mapping; Path, Username and DriveLetter may be null.
 */
using System;

namespace SelreDor.UI.NetworkFolders.Abstractions.DTOs;

public sealed record NetworkFolderDto(Guid Id, string? Path, string? Username, string? DriveLetter);
