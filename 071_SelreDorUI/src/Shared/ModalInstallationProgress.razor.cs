/*
 * Displays the progress of an installation in a modal that shows the software name and version, a
 * status icon or spinner, a status line, and alerts. The setters of Status,
 * InstallingComponentName, DownloadSize and DownloadProgressValue each call ManageStatusMessage.
 * That method derives the status line, the download size caption and the error banner text into
 * private fields, which BuildRenderTree then reads. Each recomputation uses whatever values,
 * including Type, have been assigned by that moment. Rendering selects a success icon, an error
 * icon or a circular progress from Status, and both modal buttons invoke Closed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Components;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Components.Icons;
using SelreDor.UI.Components.Loadings;
using SelreDor.UI.Components.Modals;
using SelreDor.UI.Resources;

namespace SelreDor.UI.Shared;

public class ModalInstallationProgress : ComponentBase
{
    /// <summary>
    /// Backing fields for the setter-driven parameters; _status starts null, which falls to the
    /// default branch and leaves all three messages empty until a known state arrives.
    /// </summary>
    private int _downloadProgressValue;
    private Operation? _status = null;
    private string _installingComponentName = string.Empty;
    /// <summary>
    /// When null, string.Format renders the placeholder as an empty string, so the size caption
    /// then shows only the template text.
    /// </summary>
    private int? _downloadSize = null;
    private string _statusMessage = string.Empty;
    private string _errorBannerMessage = string.Empty;
    private string _downloadingMessage = string.Empty;

    [Parameter][EditorRequired] 
    public string SoftwareName { get; set; } = default!;

    [Parameter][EditorRequired] 
    public string SoftwareVersion { get; set; } = default!;

    /// <summary>
    /// Kept as text and only shown in the waiting-time alert, for OperationMode and only when not
    /// blank.
    /// </summary>
    [Parameter][EditorRequired] 
    public string TimeoutInMinutes { get; set; } = default!;

    [Parameter][EditorRequired]
    public SoftwareSelectionType Type { get; set; }

    [Parameter] 
    public EventCallback Closed { get; set; }

    /// <summary>
    /// Shown by the circular loading indicator only while the operation has neither succeeded nor
    /// failed.
    /// </summary>
    [Parameter][EditorRequired]
    public int ProgressValue { get; set; }

    /// <summary>
    /// Stored for the download progress bar; the setter also reruns ManageStatusMessage, although
    /// that method does not read this value.
    /// </summary>
    [Parameter][EditorRequired]
    public int DownloadProgressValue 
    {
        get { return _downloadProgressValue; }
        set
        {
            _downloadProgressValue = value;
            ManageStatusMessage();
        }
    }

    [Parameter][EditorRequired]
    public Operation? Status
    {
        get { return _status; }
        set
        {
            _status = value;
            ManageStatusMessage();
        }
    }

    [Parameter][EditorRequired]
    public string InstallingComponentName
    {
        get { return _installingComponentName; }
        set
        {
            _installingComponentName = value;
            ManageStatusMessage();
        }
    }


    [Parameter]
    public int? DownloadSize
    {
        get { return _downloadSize; }
        set
        {
            _downloadSize = value;
            ManageStatusMessage();
        }
    }


    /// <summary>
    /// Maps the current Status to display texts. For example, with DOWNLOADING, component name
    /// "core" and size 120, the status line becomes the DOWNLOADING resource followed by " core"
    /// and the size caption is the template formatted with 120. The default branch, which includes
    /// a null Status, keeps the previous messages unchanged.
    /// </summary>
    private void ManageStatusMessage()
    {
        switch (Status)
        {
            case Operation.DOWNLOADING:
                _statusMessage = $"{ModalInstallationProgressResource.DOWNLOADING} {InstallingComponentName}";
                // Only this branch sets the size caption; other states leave it as is, but it is
                // only displayed while Status is DOWNLOADING.
                _downloadingMessage = string.Format(ModalInstallationProgressResource.DOWNLOAD_SIZE_TEMPLATE, DownloadSize);
                _errorBannerMessage = string.Empty;
                break;
            case Operation.FINISH_DOWNLOAD_FAILED:
                // Reads the backing field directly, which holds the same value as
                // InstallingComponentName.
                _statusMessage = string.Format(ModalInstallationProgressResource.ERROR_DOWNLOADING_TEMPLATE, _installingComponentName);
                _errorBannerMessage = Type == SoftwareSelectionType.OperationMode ? ModalInstallationProgressResource.OP_MODE_DOWNLOAD_ERROR : ModalInstallationProgressResource.SOFTWARE_PACKAGE_DOWNLOAD_ERROR;
                break;
            case Operation.STARTED:
                _statusMessage = ModalInstallationProgressResource.STARTING;
                _errorBannerMessage = string.Empty;
                break;
            case Operation.FINISH_ERROR:
                _statusMessage = string.Format(ModalInstallationProgressResource.ERROR_INSTALLING_TEMPLATE, InstallingComponentName);
                _errorBannerMessage = Type == SoftwareSelectionType.OperationMode ? ModalInstallationProgressResource.OP_MODE_INSTALLATION_ERROR : ModalInstallationProgressResource.SOFTWARE_PACKAGE_INSTALLATION_ERROR;
                break;
            case Operation.FINISH_ERROR_METADATA:
                _statusMessage = ModalInstallationProgressResource.ERROR_STARTING_INSTALLING;
                _errorBannerMessage = Type == SoftwareSelectionType.OperationMode ? ModalInstallationProgressResource.OP_MODE_INSTALLATION_METADATA_ERROR : ModalInstallationProgressResource.SOFTWARE_PACKAGE_INSTALLATION_METADATA_ERROR;
                break;
            // Uses the same status line as FINISH_ERROR, but chooses a timeout-specific banner
            // depending on Type.
            case Operation.FINISH_ERROR_TIMEOUT_METADATA:
                _statusMessage = string.Format(ModalInstallationProgressResource.ERROR_INSTALLING_TEMPLATE, InstallingComponentName);
                _errorBannerMessage = Type == SoftwareSelectionType.OperationMode ? ModalInstallationProgressResource.METADATA_TIMEOUT_OPERATION_MODE : ModalInstallationProgressResource.METADATA_TIMEOUT_SOFTWARE_PACKAGE;
                break;
            // Clearing the banner here re-enables the "don't turn off" notice and hides the error
            // alert.
            case Operation.FINISH_SUCCESS:
                _statusMessage = ModalInstallationProgressResource.INSTALLATION_FINISHED_SUCCESS;
                _errorBannerMessage = string.Empty;
                break;
            case Operation.INSTALLING:
                _statusMessage = string.Format(ModalInstallationProgressResource.INSTALLING_TEMPLATE, InstallingComponentName);
                _errorBannerMessage = string.Empty;
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Success and the four error states below are mutually exclusive; any other Status, including
    /// null, counts as still running.
    /// </summary>
    private bool _finishWithSuccess => Status == Operation.FINISH_SUCCESS;
    private bool _finishedWithError => (Status is Operation.FINISH_DOWNLOAD_FAILED or Operation.FINISH_ERROR_METADATA or Operation.FINISH_ERROR_TIMEOUT_METADATA or Operation.FINISH_ERROR);

    /// <summary>
    /// Only SoftwarePackages and SystemManagerUpdate get an OK text; any other type, including
    /// OperationMode, passes an empty string.
    /// </summary>
    private string _installButtonText => Type is SoftwareSelectionType.SoftwarePackages or SoftwareSelectionType.SystemManagerUpdate ? ModalInstallationProgressResource.OK_BUTTON : string.Empty;
    private string _title => Type == SoftwareSelectionType.OperationMode ? ModalInstallationProgressResource.TITLE_OPERATION_MODE : ModalInstallationProgressResource.TITLE_SOFTWARE_PACKAGE;
    private string _subtitle => Type == SoftwareSelectionType.OperationMode ? ModalInstallationProgressResource.SUBTITLE_OPERATION_MODE : ModalInstallationProgressResource.SUBTITLE_SOFTWARE_PACKAGE;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BaseModal>(0);
        builder.AddComponentParameter(1, "Id", "modalInstallationProgress");
        builder.AddComponentParameter(2, "AcceptButtonText", _installButtonText);
        builder.AddComponentParameter(3, "AutoOpen", true);
        // Cancel and accept both forward to the same Closed callback, so the parent cannot tell
        // which button was pressed.
        builder.AddComponentParameter(4, "CancelButtonClicked", EventCallback.Factory.Create(this, Closed));
        builder.AddComponentParameter(5, "AcceptButtonClicked", EventCallback.Factory.Create(this, Closed));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(modal =>
        {
            modal.OpenComponent<ModalHeader>(7);
            // The header close button is requested only for SoftwarePackages, not for
            // SystemManagerUpdate or OperationMode.
            modal.AddComponentParameter(8, "ShowCloseButton", Type == SoftwareSelectionType.SoftwarePackages);
            modal.AddAttribute(9, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenElement(10, "div");
                header.OpenElement(11, "div");
                header.AddAttribute(12, "class", "modal-title");
                header.AddContent(13, _title);
                header.CloseElement();
                header.AddMarkupContent(14, "\r\n            ");
                header.OpenElement(15, "div");
                header.AddAttribute(16, "class", "modal-subtitle");
                header.AddContent(17, _subtitle);
                header.CloseElement();
                header.CloseElement();
            }));
            modal.CloseComponent();
            modal.AddMarkupContent(18, "\r\n    ");
            modal.OpenComponent<ModalBody>(19);
            modal.AddAttribute(20, "ChildContent", (RenderFragment)(body =>
            {
                body.OpenElement(21, "div");
                body.AddAttribute(22, "class", "confirm-text");
                body.AddContent(23, Type == SoftwareSelectionType.OperationMode ? ModalInstallationProgressResource.OPERATION_MODE : ModalInstallationProgressResource.SOFTWARE_PACKAGE);
                body.CloseElement();
                body.AddMarkupContent(24, "\r\n        ");
                body.OpenElement(25, "div");
                body.AddAttribute(26, "id", "software-details");
                body.AddAttribute(27, "class", "mt-3");
                body.OpenElement(28, "div");
                body.AddAttribute(29, "class", "row gap-2");
                body.OpenElement(30, "div");
                body.AddAttribute(31, "class", "col-4");
                body.AddContent(32, ModalInstallationProgressResource.NAME);
                body.CloseElement();

                // While the name is blank a placeholder loader takes its cell; the two branches
                // use distinct sequence numbers so the diff treats them as different content.
                if (!string.IsNullOrWhiteSpace(SoftwareName))
                {
                    body.OpenElement(33, "div");
                    body.AddAttribute(34, "class", "col");
                    body.AddContent(35, SoftwareName);
                    body.CloseElement();
                }
                else
                {
                    body.OpenElement(36, "div");
                    body.AddAttribute(37, "class", "col-3 h-auto");
                    body.OpenComponent<PlaceholderLoading>(38);
                    body.CloseComponent();
                    body.CloseElement();
                }

                // The full-width empty div breaks the Bootstrap row so the version label and value
                // start on a new line.
                body.AddMarkupContent(39, "<div class=\"w-100\"></div>\r\n                ");
                body.OpenElement(40, "div");
                body.AddAttribute(41, "class", "col-4");
                body.AddContent(42, ModalInstallationProgressResource.SOFTWARE_VESION);
                body.CloseElement();
                body.AddMarkupContent(43, "\r\n                ");
                body.OpenElement(44, "div");
                body.AddAttribute(45, "class", "col");
                body.AddContent(46, SoftwareVersion);
                body.CloseElement();
                body.CloseElement();
                body.CloseElement();
                body.AddMarkupContent(47, "\r\n        ");
                body.OpenElement(48, "div");
                body.AddAttribute(49, "class", "row my-4");
                body.OpenElement(50, "div");
                body.AddAttribute(51, "class", "col-auto justify-content-center align-self-center");

                // Chooses exactly one indicator: success icon, error icon, or the circular
                // progress bound to ProgressValue when neither final state applies.
                if (_finishWithSuccess)
                {
                    body.OpenComponent<Components.Icons.Icon>(52);
                    body.AddComponentParameter(53, "IconName", (string)Components.Icon.SUCCESS);
                    body.AddComponentParameter(54, "Class", "statusIcon selredor-text-success");
                    body.CloseComponent();
                }
                else if (_finishedWithError)
                {
                    body.OpenComponent<Components.Icons.Icon>(55);
                    body.AddComponentParameter(56, "IconName", (string)Components.Icon.ABORT);
                    body.AddComponentParameter(57, "Class", "statusIcon selredor-text-error");
                    body.CloseComponent();
                }
                else
                {
                    body.OpenComponent<CircularLoading>(58);
                    body.AddComponentParameter(59, "Size", CircularLoadingSize.Large);
                    body.AddComponentParameter(60, "Value", ProgressValue);
                    body.CloseComponent();
                }

                body.CloseElement();
                body.AddMarkupContent(61, "\r\n            ");
                body.OpenElement(62, "div");
                body.AddAttribute(63, "class", "col justify-content-center align-self-center");
                body.OpenElement(64, "h5");
                // The heading colour follows the same priority. For example, FINISH_ERROR gives
                // "fw-bold my-0 selredor-text-error", FINISH_SUCCESS gives the success class, and
                // any other state gives "text-primary".
                body.AddAttribute(65, "class", "fw-bold my-0 " + (_finishedWithError ? "selredor-text-error" : _finishWithSuccess ? "selredor-text-success" : "text-primary"));
                body.AddContent(66, _statusMessage);
                body.CloseElement();

                // The linear bar shows DownloadProgressValue with the size caption as its unit and
                // exists only in the DOWNLOADING state.
                if (Status == Operation.DOWNLOADING)
                {
                    body.OpenComponent<ProgressBarLoading>(67);
                    body.AddComponentParameter(68, "Id", "download-progress-bar");
                    body.AddComponentParameter(69, "Value", _downloadProgressValue);
                    body.AddComponentParameter(70, "Unit", _downloadingMessage);
                    body.CloseComponent();
                }

                body.CloseElement();
                body.CloseElement();

                // An error banner takes precedence; the waiting-time notice for OperationMode is
                // shown only when no error text is set.
                if (!string.IsNullOrWhiteSpace(_errorBannerMessage))
                {
                    body.OpenComponent<Alert>(71);
                    body.AddComponentParameter(72, "Icon", (string)Components.Icon.ERROR);
                    body.AddComponentParameter(73, "Message", _errorBannerMessage);
                    body.AddComponentParameter(74, "Style", Style.ERROR);
                    body.AddComponentParameter(75, "Id", "install-error-alert");
                    body.AddComponentParameter(76, "Closable", false);
                    body.CloseComponent();
                }
                else if (Type == SoftwareSelectionType.OperationMode && !string.IsNullOrWhiteSpace(TimeoutInMinutes))
                {
                    body.OpenComponent<Alert>(77);
                    body.AddComponentParameter(78, "Icon", (string)Components.Icon.INFO);
                    body.AddComponentParameter(79, "Message", string.Format(ModalInstallationProgressResource.WAITING_TIME, TimeoutInMinutes));
                    body.AddComponentParameter(80, "Style", Style.WARNING_LIGHT);
                    body.AddComponentParameter(81, "Id", "timeout-info-alert");
                    body.AddComponentParameter(82, "Closable", false);
                    body.CloseComponent();
                }

                // The "don't turn off" notice depends only on the error text being blank, so in
                // OperationMode it can appear together with the waiting-time alert.
                if (string.IsNullOrWhiteSpace(_errorBannerMessage))
                {
                    body.OpenElement(83, "div");
                    body.AddAttribute(84, "class", "pt-2");
                    body.OpenComponent<Alert>(85);
                    body.AddComponentParameter(86, "Icon", (string)Components.Icon.INFO);
                    body.AddComponentParameter(87, "Message", ModalInstallationProgressResource.DONT_TURN_OFF);
                    body.AddComponentParameter(88, "Style", Style.WARNING_LIGHT);
                    body.AddComponentParameter(89, "Id", "dont-turn-off-info-alert");
                    body.AddComponentParameter(90, "Closable", false);
                    body.CloseComponent();
                    body.CloseElement();
                }
            }));
            modal.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
