/*
 * Renders a confirmation dialog for installing a software package or an operation mode, showing
 * the package name, the version and, when supplied, license text. The user's choice is reported
 * through ModalAnswer: accept sends true and cancel sends false. The title, subtitle and question
 * come from resources, chosen by Type. When PackageLicense is not blank, a checkbox bound to the
 * private acceptance flag must be ticked before the accept button is enabled. Each checkbox change
 * triggers a re-render that recomputes YesButtonDisabled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Components.Inputs;
using SelreDor.UI.Components.Modals;
using SelreDor.UI.Resources;

namespace SelreDor.UI.Shared;

public class ModalConfirmationLicenseInstall : ComponentBase
{
    /// <summary>
    /// Starts false and is changed only by the checkbox's ValueChanged handler; nothing here resets
    /// it while the component instance lives.
    /// </summary>
    private bool _isLicenseAgreementAccepted;

    [Parameter]
    public SoftwareSelectionType Type { get; set; }

    [Parameter]
    public string PackageName { get; set; } = default!;

    [Parameter]
    public string PackageVersion { get; set; } = default!;

    [Parameter]
    public string PackageLicense { get; set; } = default!;

    /// <summary>
    /// Receives true from the accept button and false from the cancel button; the caller decides
    /// what each answer does.
    /// </summary>
    [Parameter]
    public EventCallback<bool> ModalAnswer { get; set; }

    [Parameter]
    public Uri PackageSource { get; set; } = default!;

    /// <summary>
    /// The accept button is blocked only when there is a license to accept and it has not been
    /// accepted. Example: a blank license gives false (enabled); a non-blank license with the box
    /// unticked gives true (disabled).
    /// </summary>
    private bool YesButtonDisabled => !string.IsNullOrWhiteSpace(PackageLicense) && !_isLicenseAgreementAccepted;

    /// <summary>
    /// Only OperationMode selects the operation-mode texts; every other Type value falls through to
    /// the software-package texts, and the next two properties follow the same rule.
    /// </summary>
    private string _title => Type == SoftwareSelectionType.OperationMode ? ModalConfirmationLicenseInstallResource.TITLE_OPERATION_MODE : ModalConfirmationLicenseInstallResource.TITLE_SOFTWARE_PACKAGE;
    private string _subTitle => Type == SoftwareSelectionType.OperationMode ? ModalConfirmationLicenseInstallResource.SUBTITLE_OPERATION_MODE : ModalConfirmationLicenseInstallResource.SUBTITLE_SOFTWARE_PACKAGE;
    private string _confirmationQuestion => Type == SoftwareSelectionType.OperationMode ? ModalConfirmationLicenseInstallResource.CONFIRMATION_QUESTION_OPERATION_MODE : ModalConfirmationLicenseInstallResource.CONFIRMATION_QUESTION_SOFTWARE_PACKAGE;

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diffing can match frames between renders; a
    /// new frame needs its own unused number rather than a shifted one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BaseModal>(0);
        builder.AddComponentParameter(1, "Id", "modalConfirmationInstall");
        builder.AddComponentParameter(2, "AcceptButtonText", ModalConfirmationLicenseInstallResource.BUTTON_YES);
        builder.AddComponentParameter(3, "AcceptButtonDisabled", YesButtonDisabled);
        // Creating the callback with this as receiver makes the component re-render after the
        // handler runs, in addition to forwarding the answer.
        builder.AddComponentParameter(4, "AcceptButtonClicked", EventCallback.Factory.Create(this, () => ModalAnswer.InvokeAsync(true)));
        builder.AddComponentParameter(5, "CancelButtonText", ModalConfirmationLicenseInstallResource.BUTTON_NO);
        builder.AddComponentParameter(6, "CancelButtonClicked", EventCallback.Factory.Create(this, () => ModalAnswer.InvokeAsync(false)));
        builder.AddComponentParameter(7, "AutoOpen", true);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(modal =>
        {
            modal.OpenComponent<ModalHeader>(9);
            modal.AddAttribute(10, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenElement(11, "div");
                header.OpenElement(12, "div");
                header.AddAttribute(13, "class", "modal-title");
                header.AddContent(14, _title);
                header.CloseElement();
                header.AddMarkupContent(15, "\r\n            ");
                header.OpenElement(16, "div");
                header.AddAttribute(17, "class", "modal-subtitle");
                header.AddContent(18, _subTitle);
                header.CloseElement();
                header.CloseElement();
            }));
            modal.CloseComponent();
            modal.AddMarkupContent(19, "\r\n    ");
            modal.OpenComponent<ModalBody>(20);
            modal.AddAttribute(21, "ChildContent", (RenderFragment)(body =>
            {
                body.OpenElement(22, "div");
                body.AddAttribute(23, "class", "confirm-text");
                // Cast to MarkupString, so the resource text is inserted as raw HTML and may
                // contain tags instead of being encoded.
                body.AddContent(24, (MarkupString)_confirmationQuestion);
                body.CloseElement();
                body.AddMarkupContent(25, "\r\n        ");
                body.OpenElement(26, "div");
                body.AddAttribute(27, "id", "software-details");
                body.AddAttribute(28, "class", "mt-3");
                body.OpenElement(29, "div");
                body.AddAttribute(30, "class", "row gap-2");
                body.OpenElement(31, "div");
                body.AddAttribute(32, "class", "col-4");
                body.AddContent(33, ModalConfirmationLicenseInstallResource.NAME);
                body.CloseElement();
                body.AddMarkupContent(34, "\r\n                ");
                body.OpenElement(35, "div");
                body.AddAttribute(36, "class", "col");
                body.AddContent(37, PackageName);
                body.CloseElement();
                body.AddMarkupContent(38, "\r\n                <div class=\"w-100\"></div>\r\n                ");
                body.OpenElement(39, "div");
                body.AddAttribute(40, "class", "col-4");
                body.AddContent(41, ModalConfirmationLicenseInstallResource.VERSION);
                body.CloseElement();
                body.AddMarkupContent(42, "\r\n                ");
                body.OpenElement(43, "div");
                body.AddAttribute(44, "class", "col");
                body.AddContent(45, PackageVersion);
                body.CloseElement();
                body.CloseElement();
                body.CloseElement();

                // Uses the same blank test as YesButtonDisabled, so the checkbox appears exactly
                // when acceptance is required to enable the button.
                if (!string.IsNullOrWhiteSpace(PackageLicense))
                {
                    body.OpenElement(46, "div");
                    body.AddAttribute(47, "class", "license mt-5");
                    body.OpenElement(48, "span");
                    body.AddAttribute(49, "class", "fw-bold");
                    body.AddContent(50, ModalConfirmationLicenseInstallResource.LICENSE_TITLE);
                    body.CloseElement();
                    body.AddMarkupContent(51, "\r\n                ");
                    body.OpenElement(52, "div");
                    body.AddAttribute(53, "class", "license-content my-3");
                    // The license is inserted as raw HTML markup, not as encoded text.
                    body.AddContent(54, (MarkupString)PackageLicense);
                    body.CloseElement();
                    body.AddMarkupContent(55, "\r\n                ");
                    body.OpenComponent<InputCheckbox>(56);
                    body.AddComponentParameter(57, "Id", "license-checkbox");
                    body.AddComponentParameter(58, "Text", ModalConfirmationLicenseInstallResource.ACCEPT_LICENSE_TEXT);
                    // Value and ValueChanged together form a two-way binding; the checkbox shows
                    // the current flag and reports changes back.
                    body.AddComponentParameter(59, "Value", _isLicenseAgreementAccepted);
                    // The handler only stores the new value; because the receiver is this, the
                    // component re-renders afterwards and YesButtonDisabled is re-read with the
                    // updated flag.
                    body.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _isLicenseAgreementAccepted = value));
                    body.CloseComponent();
                    body.CloseElement();
                }
            }));
            modal.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
