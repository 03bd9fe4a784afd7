/*
 * Row model for the folder list that carries a folder's connection status beside its data. The
 * status stays unknown until SetConnectionStatus is called. While it is unknown, Icon renders a
 * small spinner, Style and the icon name are empty, and the status message is the undefined text.
 * A known status picks the success or warning style, icon and message.
 */
using Microsoft.AspNetCore.Components;
using SelreDor.UI.Components.Icons;
using SelreDor.UI.Components.Loadings;
using SelreDor.UI.NetworkFolders.DTOs;
using SelreDor.UI.Resources;

using IconComponent = SelreDor.UI.Components.Icons.Icon;
using IconNames = SelreDor.UI.Components.Icon;
using Styles = SelreDor.UI.Components.Style;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkFolders;

internal sealed record NetworkFolderViewModel(Guid Id, string Path, string Username, string DriveLetter)
{
    /// <summary>
    /// Because this is a record field, _connected takes part in equality, so two rows with the same
    /// data but a different status compare unequal.
    /// </summary>
    private bool? _connected;

    public void SetConnectionStatus(bool connected) => _connected = connected;

    public string Style => _connected switch
    {
        true => Styles.SUCCESS,
        false => Styles.WARNING_LIGHT,
        _ => string.Empty
    };

    public RenderFragment Icon() => builder =>
    {
        if (_connected.HasValue)
        {
            builder.OpenComponent<IconComponent>(0);
            builder.AddComponentParameter(1, nameof(IconComponent.IconName), _icon);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<CircularLoading>(0);
            builder.AddComponentParameter(1, nameof(CircularLoading.Size), CircularLoading.CircularLoadingSize.Small);
            builder.CloseComponent();
        }
    };

    public string StatusMessage => _connected switch
    {
        true => NetworkFoldersResource.LIST_STATUS_AVAILABLE,
        false => NetworkFoldersResource.LIST_STATUS_UNAVAIBLE,
        _ => NetworkFoldersResource.LIST_STATUS_UNDEFINED
    };

    private string _icon => _connected switch
    {
        true => IconNames.SUCCESS,
        false => IconNames.WARNING,
        _ => string.Empty
    };

    /// <summary>
    /// The conversion copies only the four data fields, so the connection status is lost.
    /// </summary>
    public static implicit operator NetworkFolderDto(NetworkFolderViewModel networkFolder) =>
        new(networkFolder.Id, networkFolder.Path, networkFolder.Username, networkFolder.DriveLetter);
}
