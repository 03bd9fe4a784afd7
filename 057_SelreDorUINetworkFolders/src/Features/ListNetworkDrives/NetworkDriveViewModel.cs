/*
 * One row of the network drive list, with a connection state set after creation. The nullable
 * _connected holds three states. Null means no status has arrived yet, shown as a spinner, an
 * empty style and the undefined message. True shows the success icon, style and available text,
 * and false shows the warning icon, style and unavailable text.
 */
using Microsoft.AspNetCore.Components;
using SelreDor.UI.NetworkFolders.Abstractions.DTOs;
using SelreDor.UI.Resources;
using SelreDor.UI.Components.Icons;
using SelreDor.UI.Components.Loadings;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

internal sealed record NetworkDriveViewModel(
    Guid Id,
    string Path,
    string Username,
    string DriveLetter)
{
    /// <summary>
    /// Because this is a field of a record, it takes part in the record's equality and is carried
    /// into with-copies.
    /// </summary>
    private bool? _connected;

    public void SetConnectionStatus(bool connected) => _connected = connected;

    public string Style => _connected is not null
        ? _connected is true
            ? Components.Style.SUCCESS
            : Components.Style.WARNING_LIGHT
        : string.Empty;
    
    public RenderFragment Icon() =>
        builder =>
        {
            if (_connected is not null)
            {
                builder.OpenComponent<Icon>(0);
                builder.AddComponentParameter(1, "IconName", _icon);
                builder.CloseComponent();
                return;
            }
            
            builder.OpenComponent<CircularLoading>(0);
            builder.AddComponentParameter(1, "Size", CircularLoadingSize.Small);
            builder.AddComponentParameter(2, "Indeterminate", true);
            builder.CloseComponent();
        };

    public string StatusMessage => _connected is not null
        ? _connected is true
            ? NetworkFoldersResource.LIST_STATUS_AVAILABLE
            : NetworkFoldersResource.LIST_STATUS_UNAVAIBLE
        : NetworkFoldersResource.LIST_STATUS_UNDEFINED;

    private string _icon => _connected is not null
        ? _connected is true
            ? Components.Icon.SUCCESS
            : Components.Icon.WARNING
        : string.Empty;

    /// <summary>
    /// Converts to the DTO from the four constructor values and drops the connection state.
    /// </summary>
    public static implicit operator NetworkDriveDto(NetworkDriveViewModel networkFolder)
        => new(
            networkFolder.Id,
            networkFolder.Path,
            networkFolder.Username,
            networkFolder.DriveLetter
        );
}
