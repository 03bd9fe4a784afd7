/*
 * Renders a Bootstrap modal and drives its opening and closing through a JavaScript module. The
 * footer shows the accept, auxiliary accept and cancel buttons only when their texts are not
 * blank. The module is imported on the first render, so Open and Close work only after that render
 * has finished. All the markup sits inside a fixed CascadingValue of this component, which lets
 * child components such as ModalHeader reach it. Disposal closes the dialog and releases the
 * module.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace SelreDor.UI.Components.Modals;

public partial class BaseModal : ComponentBase, IAsyncDisposable
{
    [Parameter, EditorRequired]
    public string Id { get; set; } = string.Empty;

    [Parameter]
    public string AcceptButtonText { get; set; } = string.Empty;

    [Parameter]
    public string AcceptAuxiliaryButtonText { get; set; } = string.Empty;

    [Parameter]
    public string CancelButtonText { get; set; } = string.Empty;

    [Parameter]
    public bool AcceptButtonDisabled { get; set; }

    /// <summary>
    /// When false, accept buttons get an empty data-bs-dismiss value, so clicking them leaves the
    /// dialog open; the cancel button always dismisses.
    /// </summary>
    [Parameter]
    public bool CloseModalWhenClicked { get; set; } = true;

    /// <summary>
    /// Percent of viewport height; the default 75 renders style max-height:75vh.
    /// </summary>
    [Parameter]
    public int MaxHeight { get; set; } = 75;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public EventCallback AcceptButtonClicked { get; set; }

    [Parameter]
    public EventCallback AcceptAuxiliaryButtonClicked { get; set; }

    [Parameter]
    public EventCallback CancelButtonClicked { get; set; }

    [Parameter]
    public bool AutoOpen { get; set; } = false;

    [Inject]
    public IJSRuntime JS { get; set; } = default!;

    /// <summary>
    /// Null until the first render's import completes; Open and Close dereference it without a
    /// check.
    /// </summary>
    private IJSObjectReference? module;

    private string _closeModal
    {
        get
        {
            if (!CloseModalWhenClicked)
                return string.Empty;
            return "modal";
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Runs once per component instance; later renders reuse the same module.
            this.module = await this.JS.InvokeAsync<IJSObjectReference>("import", "./_content/SelreDor.UI.Components/Modals/BaseModal.razor.js");

            if (this.AutoOpen)
            {
                // AutoOpen lets a parent show the dialog just by rendering it, as ModalContainer
                // does.
                await this.module.InvokeVoidAsync("OpenModal", this.Id);
            }
        }
    }

    public async Task Open() => await this.module!.InvokeVoidAsync("OpenModal", this.Id);

    public async Task Close()
    {
        // Closing from code also fires CancelButtonClicked, so callers see the same result as
        // pressing cancel.
        await this.module!.InvokeVoidAsync("CloseModal", this.Id);
        await this.CancelButtonClicked.InvokeAsync();
    }

    public async ValueTask DisposeAsync()
    {
        await DisposeAsync(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the disposing path does any work; it hides the dialog before releasing the module, so
    /// the dialog does not stay on screen after the component goes away.
    /// </summary>
    protected virtual async Task DisposeAsync(bool disposing)
    {
        if (!disposing)
            return;

        // JSDisconnectedException means the browser connection is already gone, so there is
        // nothing left to close and the error is ignored.
        try
        {
            if (this.module is not null)
            {
                await this.module.InvokeVoidAsync("CloseModal", this.Id);
                await this.module.DisposeAsync();
            }
        }
        catch (JSDisconnectedException)
        {
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // IsFixed is true because the cascaded value is this instance, which never changes, so
        // descendants get it without change tracking.
        builder.OpenComponent<CascadingValue<BaseModal>>(0);
        builder.AddComponentParameter(1, nameof(CascadingValue<BaseModal>.Value), this);
        builder.AddComponentParameter(2, nameof(CascadingValue<BaseModal>.IsFixed), true);
        builder.AddComponentParameter(3, nameof(CascadingValue<BaseModal>.ChildContent), (RenderFragment)(content =>
        {
            content.OpenElement(4, "div");
            content.AddAttribute(5, "class", "modal");
            content.AddAttribute(6, "id", this.Id);
            content.AddAttribute(7, "tabindex", "-1");
            content.AddAttribute(8, "aria-labelledby", this.Id);
            content.AddAttribute(9, "aria-hidden", "true");
            // A static backdrop and a disabled keyboard mean that clicks outside the dialog and
            // the Escape key do not dismiss it; only its buttons or code close it.
            content.AddAttribute(10, "data-bs-backdrop", "static");
            content.AddAttribute(11, "data-bs-keyboard", "false");

            content.OpenElement(12, "div");
            content.AddAttribute(13, "class", "modal-dialog");

            content.OpenElement(14, "div");
            content.AddAttribute(15, "class", "modal-content");
            content.AddAttribute(16, "style", "max-height:" + this.MaxHeight.ToString() + "vh");
            content.AddContent(17, this.ChildContent);

            content.OpenElement(19, "div");
            content.AddAttribute(20, "class", "modal-footer px-4");

            if (!string.IsNullOrWhiteSpace(this.AcceptButtonText))
            {
                content.OpenElement(21, "button");
                content.AddAttribute(22, "type", "button");
                content.AddAttribute(23, "id", "btnYES");
                content.AddAttribute(24, "class", "btn btn-primary");
                content.AddAttribute(25, "data-bs-dismiss", this._closeModal);
                // Blazor writes the disabled attribute when the value is true and omits it when
                // false.
                content.AddAttribute(26, "disabled", this.AcceptButtonDisabled);
                content.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.AcceptButtonClicked));
                content.AddContent(28, this.AcceptButtonText);
                content.CloseElement();
            }

            if (!string.IsNullOrWhiteSpace(this.AcceptAuxiliaryButtonText))
            {
                content.OpenElement(29, "button");
                content.AddAttribute(30, "type", "button");
                content.AddAttribute(31, "id", "btnYESAuxiliary");
                content.AddAttribute(32, "class", "btn btn-primary");
                content.AddAttribute(33, "data-bs-dismiss", this._closeModal);
                content.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.AcceptAuxiliaryButtonClicked));
                content.AddContent(35, this.AcceptAuxiliaryButtonText);
                content.CloseElement();
            }

            if (!string.IsNullOrWhiteSpace(this.CancelButtonText))
            {
                content.OpenElement(36, "button");
                content.AddAttribute(37, "type", "button");
                content.AddAttribute(38, "id", "btnNO");
                content.AddAttribute(39, "class", "btn btn-outline-primary");
                content.AddAttribute(40, "data-bs-dismiss", "modal");
                content.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.CancelButtonClicked));
                content.AddContent(42, this.CancelButtonText);
                content.CloseElement();
            }

            // Closes the footer, modal-content and modal-dialog divs in that order; the outer
            // modal div stays open for the trigger button.
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();

            // A hidden Bootstrap toggle that targets #Id; clicking it would open this dialog
            // through data attributes instead of the module.
            content.OpenElement(44, "button");
            content.AddAttribute(45, "id", "openModalButton");
            content.AddAttribute(46, "data-bs-toggle", "modal");
            content.AddAttribute(47, "data-bs-target", "#" + this.Id);
            content.AddAttribute(48, "style", "display:none");
            content.AddAttribute(49, "type", "button");
            content.CloseElement();

            // With no visible cancel button, a hidden btnNO that dismisses the dialog is still
            // emitted, so an element with that id exists either way.
            if (string.IsNullOrWhiteSpace(this.CancelButtonText))
            {
                content.AddMarkupContent(50, "<button type=\"button\" id=\"btnNO\" class=\"btn btn-outline-primary\" data-bs-dismiss=\"modal\" style=\"display:none\"></button>");
            }

            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
