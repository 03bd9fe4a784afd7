/*
 * Status values GetStatusAsync returns, explicitly numbered from 0 to 3.
 */
namespace SelreDor.UI.NetworkFolders.Domain.Interfaces;

public enum NetworkFolderStatus
{
    OK = 0,
    DOWN = 1,
    NOT_MAPPED = 2,
    UNKNOWN = 3
}
