/*
 * Brings the component, messaging, grid, table, button, validation and network-drive feature
 * namespaces into scope, and declares a public class whose only member, a protected Execute
 * method, has an empty body.
 */
using Ixdalin.SelreDor.SDK.Component.Validation;
using Microsoft.AspNetCore.Components;
using SelreDor.UI.Components.Buttons;
using SelreDor.UI.Components.Grids;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.Components.Tables;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;
using SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;
using SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;
using SelreDor.UI.NetworkFolders.Features.ListNetworkDrives.NetworkDriveStatus;
using SelreDor.UI.NetworkFolders.Features.ListNetworkDrives.NetworkDrivesList;

namespace SelreDor.UI.NetworkFolders;

public class _Imports
{
    protected void Execute(){}
}
