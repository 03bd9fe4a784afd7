/*
 * Shows a one-time dialog with a QR code and a link for registering the device. After the first
 * render it loads a JS module and checks a cookie. If the cookie is set, the dialog never appears.
 * Otherwise it builds the QR code from the view model, either at once or after the first property
 * change if the serial number is still empty. It then re-shows the dialog on every navigation
 * until one of the two buttons writes the cookie. The render tree is built by hand and draws
 * nothing while _show is false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using SelreDor.UI.About.Services;
using SelreDor.UI.About.ViewModels;
using SelreDor.UI.Components.Buttons;
using SelreDor.UI.Components.Dialogs;
using SelreDor.UI.Resources;
using System.Text.RegularExpressions;

namespace SelreDor.UI.About.Components;

public class RegisterDivarIPDialog : ComponentBase, IAsyncDisposable
{
    private const string DIALOG_ID = "dip-registration-dialog";
    private const string COOKIE_NAME = "DipRegistration";
    /// <summary>
    /// Scope attribute added to each hand-built element so that the component's isolated CSS
    /// selectors match them.
    /// </summary>
    private const string CSS_SCOPE = "b-gmuv3g2sjm";

    private IJSObjectReference _module;
    private string _qrCodeContent = string.Empty;
    private bool _show;

    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; }

    [Inject]
    private IQRCodeService QRCodeService { get; set; }

    [Inject]
    private IDivarIPDetailsViewModel DivarIPDetailsViewModel { get; set; }

    [Inject]
    private IUrlDipRegistration UrlDipRegistration { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender is false)
        {
            return;
        }

        // The module reference is needed by every later cookie and positioning call. Dispose uses
        // a null value here to mean that setup never finished.
        _module = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/SelreDor.UI.About/Components/RegisterDivarIPDialog.razor.js");
        if (string.IsNullOrWhiteSpace(await _module.InvokeAsync<string>("GetCookie", COOKIE_NAME)) is false)
        {
            _show = false;
            return;
        }

        if (string.IsNullOrWhiteSpace(DivarIPDetailsViewModel.SerialNumber))
        {
            // The details may not be loaded yet. The dialog therefore waits for the view model to
            // report a change before building the QR code.
            DivarIPDetailsViewModel.PropertyChanged += DivarIPDetailsViewModel_PropertyChanged;
        }
        else
        {
            CreateQrCode();
            ShowDialog();
        }

        // Subscribed only when no cookie exists, so a dialog closed with the X button comes back
        // on the next page change.
        Navigation.LocationChanged += OnLocationChanged;
    }

    private void OnLocationChanged(object? sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
    {
        // Nothing is shown while the QR code is still waiting for the view model.
        if (string.IsNullOrWhiteSpace(_qrCodeContent) is true)
        {
            return;
        }

        ShowDialog();
    }

    private void DivarIPDetailsViewModel_PropertyChanged(object? sender, EventArgs e)
    {
        // Unsubscribes on the first change of any property, so the QR code is built once from
        // whatever values the view model then holds.
        DivarIPDetailsViewModel.PropertyChanged -= DivarIPDetailsViewModel_PropertyChanged;

        CreateQrCode();
        ShowDialog();
    }

    private async Task OnRegisterClicked()
    {
        // Calls a global JS function rather than the module. It then closes the dialog, which also
        // sets the cookie.
        await JS.InvokeVoidAsync("OpenInNewTab", UrlDipRegistration.Create(DivarIPDetailsViewModel));
        await CloseDialogAsync();
    }

    private void CreateQrCode()
    {
        var dipRegistrationUri = UrlDipRegistration.Create(DivarIPDetailsViewModel);

        _qrCodeContent = QRCodeService.GetBase64Svg(dipRegistrationUri);
    }

    private void ShowDialog()
    {
        if (string.IsNullOrWhiteSpace(_qrCodeContent) is true)
        {
            return;
        }

        _show = true;

        // Event handlers may run outside the renderer's context, so the re-render and the JS
        // positioning call are marshalled through InvokeAsync. The returned task is discarded.
        _ = InvokeAsync(async () =>
        {
            StateHasChanged();
            await _module.InvokeVoidAsync("SetDialogPosition", DIALOG_ID);
        });
    }

    private async Task CloseDialogAsync()
    {
        // Writing the cookie is what stops the dialog from appearing again. Unsubscribing from
        // navigation stops it from reappearing in this session.
        await _module.InvokeVoidAsync("WriteCookie", COOKIE_NAME, DateTime.Now);
        _show = false;
        Navigation.LocationChanged -= OnLocationChanged;
    }

    public async ValueTask DisposeAsync()
    {
        await DisposeAsync(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual async Task DisposeAsync(bool disposing)
    {
        if (disposing == false)
        {
            return;
        }

        try
        {
            // A null module means the first-render setup never got that far. No handlers were
            // attached and there is nothing to dispose.
            if (_module is null)
            {
                return;
            }

            DivarIPDetailsViewModel.PropertyChanged -= DivarIPDetailsViewModel_PropertyChanged;
            Navigation.LocationChanged -= OnLocationChanged;
            await _module.DisposeAsync();
        }
        catch (JSDisconnectedException)
        { }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_show is false)
        {
            return;
        }

        builder.OpenComponent<BaseDialog>(0);
        builder.AddComponentParameter(1, "Id", DIALOG_ID);
        // The X button only hides the dialog and writes no cookie, unlike the two buttons below.
        builder.AddComponentParameter(2, "CloseButtonClicked", EventCallback.Factory.Create(this, () => { _show = false; }));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(4, "h5");
            content.AddAttribute(5, "class", "fw-bold p-0 mt-0");
            content.AddAttribute(6, CSS_SCOPE);
            content.AddContent(7, AboutResource.REGISTER_DIVAR_IP_TITLE);
            content.CloseElement();

            content.OpenElement(9, "div");
            content.AddAttribute(10, "class", "lh-base mt-4 text-justify");
            content.AddAttribute(11, CSS_SCOPE);
            // Turns each line break in the resource text into an HTML break and renders the result
            // as raw markup. For example, "A\r\nB" becomes "A<br />B".
            content.AddContent(12, (MarkupString)Regex.Replace(AboutResource.REGISTER_DIVAR_IP_DIALOG_DESCRIPTION, "\r?\n|\r", "<br />"));
            content.CloseElement();

            content.OpenElement(14, "div");
            content.AddAttribute(15, "class", "qr-container ms-2 my-3");
            content.AddAttribute(16, CSS_SCOPE);
            content.AddMarkupContent(17,
                "<div class=\"corner top-left\" b-gmuv3g2sjm></div>" +
                "<div class=\"corner top-right\" b-gmuv3g2sjm></div>" +
                "<div class=\"corner bottom-left\" b-gmuv3g2sjm></div>" +
                "<div class=\"corner bottom-right\" b-gmuv3g2sjm></div>");
            content.OpenElement(18, "img");
            // The QR service returns Base64-encoded SVG, which is embedded directly as a data URI.
            content.AddAttribute(19, "src", "data:image/svg+xml;base64," + _qrCodeContent);
            content.AddAttribute(20, CSS_SCOPE);
            content.CloseElement();
            content.CloseElement();

            content.OpenElement(22, "div");
            content.AddAttribute(23, "class", "mt-3 d-flex gap-3");
            content.AddAttribute(24, CSS_SCOPE);

            content.OpenComponent<Button>(25);
            content.AddComponentParameter(26, "Id", "register-now");
            content.AddComponentParameter(27, "Text", AboutResource.REGISTER_DIVAR_IP_BUTTON_TEXT);
            content.AddComponentParameter(28, "OnClicked", EventCallback.Factory.Create(this, OnRegisterClicked));
            content.CloseComponent();

            content.OpenComponent<Button>(30);
            content.AddComponentParameter(31, "Id", "do-not-show-again");
            content.AddComponentParameter(32, "Text", AboutResource.DONT_SHOW_AGAIN_BUTTON);
            // "Don't show again" shares the closing path with Register but opens no tab.
            content.AddComponentParameter(33, "OnClicked", EventCallback.Factory.Create(this, CloseDialogAsync));
            content.AddComponentParameter(34, "Type", Button.ButtonType.Secondary);
            content.CloseComponent();

            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
