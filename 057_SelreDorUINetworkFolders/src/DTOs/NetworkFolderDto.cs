/*
 * Plain data record exposing a folder's id, path, user name and drive letter, with no password
 * field.
 */
namespace SelreDor.UI.NetworkFolders.DTOs;

public sealed record NetworkFolderDto(
	Guid Id,
	string Path,
	string Username,
	string DriveLetter);
