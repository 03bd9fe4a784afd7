/*
 * Hosts the single dialog that ModalService shows on request. When the service raises OnShowModal,
 * the handler copies the arguments into fields and marks the dialog visible. Rendering then builds
 * a BaseModal with AutoOpen, holding a ModalHeader and a ModalBody. Either footer button calls
 * Close, which completes the service's pending task and removes the BaseModal from the tree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SelreDor.UI.Components.Modals;
public class ModalContainer : ComponentBase
{
    private string _id = default!;
    private string _headerTitle = default!;
    private string _bodyTitle = default!;
    private string _bodyContent = default!;
    private string _acceptButton = default!;
    private string _cancelButton = default!;
    private RenderFragment? _bodyChildContent = default!;
    private bool _showModal = false;

    [Inject]
    private ModalService Service { get; set; } = default!;

    protected override void OnInitialized() =>
        this.Service.OnShowModal += Service_OnShowModal;

    /// <summary>
    /// The event may fire outside the renderer's context, so the re-render is queued through
    /// InvokeAsync rather than called directly.
    /// </summary>
    private void Service_OnShowModal(ShowModalArgs args)
    {
        this._headerTitle = args.HeaderTitle;
        this._bodyTitle = args.BodyTitle;
        this._bodyContent = args.BodyContent;
        this._acceptButton = args.AcceptButton;
        this._cancelButton = args.CancelButton;
        this._bodyChildContent = args.Content;
        // When the arguments carry no Id, the element id falls back to this fixed value.
        this._id = args.Id ?? "modal-container-service";
        this._showModal = true;
        InvokeAsync(StateHasChanged);
    }

    private void Close(bool accepted)
    {
        // Completes the task returned by ModalService.ShowAsync: true for accept, false for
        // cancel.
        Service.SetResult(accepted);
        // Dropping the BaseModal from the tree disposes it, and its disposal calls CloseModal in
        // the browser.
        this._showModal = false;
        InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (this._showModal)
        {
            builder.OpenComponent<BaseModal>(0);
            builder.AddComponentParameter(1, nameof(BaseModal.AutoOpen), true);
            builder.AddComponentParameter(2, nameof(BaseModal.Id), this._id);
            builder.AddComponentParameter(3, nameof(BaseModal.AcceptButtonText), this._acceptButton);
            builder.AddComponentParameter(4, nameof(BaseModal.CancelButtonText), this._cancelButton);
            builder.AddComponentParameter(5, nameof(BaseModal.CancelButtonClicked), EventCallback.Factory.Create(this, () => Close(false)));
            builder.AddComponentParameter(6, nameof(BaseModal.AcceptButtonClicked), EventCallback.Factory.Create(this, () => Close(true)));
            builder.AddAttribute(7, nameof(BaseModal.ChildContent), (RenderFragment)(_ =>
            {

                _.OpenComponent<ModalHeader>(8);
                _.AddComponentParameter(9, nameof(ModalHeader.Title), this._headerTitle);
                _.CloseComponent();

                // Whitespace only, placed between the header and the body.
                _.AddMarkupContent(10, @"

        ");
                _.OpenComponent<ModalBody>(11);
                _.AddComponentParameter(12, nameof(ModalBody.Title), this._bodyTitle);
                _.AddComponentParameter(13, nameof(ModalBody.Content), this._bodyContent);

                // Caller-supplied content from the arguments goes inside the body, after its title
                // and text.
                _.AddAttribute(14, nameof(ModalBody.ChildContent), (RenderFragment)(_ =>
                {
                    _.AddContent(15, this._bodyChildContent);
                }));

                _.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
