/*
 * Renders the confirmation modal for deleting one network folder. Accepting calls the view model's
 * RemoveFolder with the selected folder's id. While the view model's Loading is true, the accept
 * button is disabled and a spinner with a removing message is shown. When the view model raises
 * NetworkFolderDeleted, the component forwards it to its parent's NetworkFolderDeleted callback.
 * The handler is attached in OnInitialized and detached in Dispose, so the view model stops
 * calling a disposed component.
 */
using System.Text.RegularExpressions;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using SelreDor.UI.Components.Loadings;
using SelreDor.UI.Components.Modals;
using SelreDor.UI.NetworkFolders.DTOs;
using SelreDor.UI.Resources;

namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;

public class ModalDeleteNetworkFolder : ComponentBase, IDisposable
{
    public const string NAME = nameof(ModalDeleteNetworkFolder);

    [Parameter, EditorRequired]
    public NetworkFolderDto SelectedFolder { get; set; }
    [Parameter, EditorRequired]
    public EventCallback CancelButtonClicked { get; set; }
    [Parameter, EditorRequired]
    public EventCallback NetworkFolderDeleted { get; set; }
    [Inject]
    internal IDeleteFolderViewModel ViewModel { get; set; }

    protected override void OnInitialized() =>
        ViewModel.NetworkFolderDeleted += OnNetworkFolderDeleted;

    /// <summary>
    /// InvokeAsync moves the parent callback onto the renderer's context, because the event comes
    /// from a bus callback rather than from a UI event.
    /// </summary>
    private void OnNetworkFolderDeleted(object sender, EventArgs _) =>
        InvokeAsync(NetworkFolderDeleted.InvokeAsync);

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing) return;

        ViewModel.NetworkFolderDeleted -= OnNetworkFolderDeleted;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");

        builder.OpenComponent<BaseModal>(1);
        builder.AddComponentParameter(2, "Id", "modalDeleteNetworkDrive");
        builder.AddComponentParameter(3, "AcceptButtonText", NetworkFoldersResource.MODAL_DELETE_ACCEPT_BUTTON);
        // Creating the callback with this as receiver makes the component re-render after the
        // click. That re-render is what picks up the new Loading value for the disabled button and
        // the spinner.
        builder.AddComponentParameter(4, "AcceptButtonClicked",
            EventCallback.Factory.Create(this, () => ViewModel.RemoveFolder(SelectedFolder.Id)));
        builder.AddComponentParameter(5, "AcceptButtonDisabled", ViewModel.Loading);
        builder.AddComponentParameter(6, "CancelButtonText", NetworkFoldersResource.MODAL_DELETE_CANCEL_BUTTON);
        builder.AddComponentParameter(7, "CancelButtonClicked", EventCallback.Factory.Create(this, CancelButtonClicked));
        builder.AddComponentParameter(8, "CloseModalWhenClicked", false);
        builder.AddComponentParameter(9, "AutoOpen", true);
        // Header and body come from separate render fragments, and each fragment numbers its
        // sequences from 0.
        builder.AddComponentParameter(10, "ChildContent", (RenderFragment)BuildModalContent);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildModalContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalHeader>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)BuildHeader);
        builder.CloseComponent();

        builder.OpenComponent<ModalBody>(2);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildBody);
        builder.CloseComponent();
    }

    private static void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "class", "modal-title");
        builder.AddContent(2, NetworkFoldersResource.MODAL_DELETE_HEADER_TITLE);
        builder.CloseElement();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "id", "remove-network-question");
        builder.AddAttribute(2, "class", "font-weight-bold");
        // The null-conditional leaves the path blank in the question while SelectedFolder is not
        // set.
        builder.AddContent(3, string.Format(NetworkFoldersResource.MODAL_DELETE_QUESTION_MESSAGE, SelectedFolder?.Path));
        builder.CloseElement();

        builder.OpenElement(4, "p");
        // Every line break in the resource, whether \r\n, \n or \r, becomes <br />, and
        // MarkupString renders the result as raw HTML. For example, "A\r\nB" becomes "A<br />B".
        builder.AddContent(5, new MarkupString(
            Regex.Replace(NetworkFoldersResource.MODAL_DELETE_BODY_MESSAGE, "\r?\n|\r", "<br />")));
        builder.CloseElement();

        // When no deletion is in progress, the body ends after the two paragraphs.
        if (!ViewModel.Loading) return;

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row mt-5");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-auto justify-content-center align-self-center");
        builder.OpenComponent<CircularLoading>(10);
        builder.AddComponentParameter(11, nameof(CircularLoading.Size), CircularLoading.CircularLoadingSize.Medium);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col justify-content-center align-self-center");
        builder.OpenElement(14, "h5");
        builder.AddAttribute(15, "class", "fw-bold my-0 text-primary");
        builder.AddContent(16, NetworkFoldersResource.MODAL_DELETE_REMOVING_MESSAGE);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
