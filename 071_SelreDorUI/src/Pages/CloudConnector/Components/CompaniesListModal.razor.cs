using System;
using Microsoft.AspNetCore.Components;
using SelreDor.UI.Components;
using SelreDor.UI.Pages.CloudConnector.ViewModels;

namespace SelreDor.UI.Pages.CloudConnector.Components;

public partial class CompaniesListModal
{
    /// <summary>
    /// Companies associated with the supplied user credentials.
    /// </summary>
    [Parameter]
    public RemotePortalCompany[] Companies { get; set; } = Array.Empty<RemotePortalCompany>();

    /// <summary>
    /// Email address of the authenticated user.
    /// </summary>
    [Parameter]
    public string UserEmail { get; set; }

    /// <summary>
    /// Callback function to handle clicking in the accept button.
    /// </summary>
    [Parameter]
    public EventCallback<RemotePortalCompany> AcceptButtonClicked { get; set; }

    /// <summary>
    /// Callback function to handle the closing event of the modal.
    /// </summary>
    [Parameter]
    public EventCallback ModalClosed { get; set; }

    /// <summary>
    /// Selected company.
    /// </summary>
    private RemotePortalCompany _selectedCompany;

    /// <summary>
    /// Company under the mouse pointer.
    /// </summary>
    private RemotePortalCompany _companyMouseOver;

    /// <summary>
    /// Status of the component working.
    /// </summary>
    private bool _loading;

    /// <summary>
    /// Triggers the invocation of the callback function to handle clicking in the accept button.
    /// </summary>
    private void OnAcceptButtonClicked()
    {
        // The callback task is not awaited, so the modal switches to the connecting view at once
        // instead of after the parent finishes. The modal does not close on click, so it stays
        // open with the accept button disabled while loading.
        _ = AcceptButtonClicked.InvokeAsync(_selectedCompany);
        _loading = true;
        StateHasChanged();
    }
}
