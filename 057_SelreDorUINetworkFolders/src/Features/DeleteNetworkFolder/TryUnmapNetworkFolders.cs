/*
 * Request to unmap each listed drive letter without touching stored folders.
 */
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;

internal sealed record TryUnmapNetworkFolders(DriveLetter[] DriveLetters);
