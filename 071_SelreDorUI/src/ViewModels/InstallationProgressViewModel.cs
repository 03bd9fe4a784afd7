using SelreDor.UI.Akka.Contracts;

namespace SelreDor.UI.ViewModels;

public sealed record InstallationProgressViewModel
{
    public InstallationProgressViewModel(string packageName, string softwareVersion, TimeSpan timeout)
    {
        this.PackageName = packageName;
        this.SoftwareVersion = softwareVersion;
        this.Timeout = timeout;
    }

    public string PackageName { get; set; }

    public string SoftwareVersion { get; set; }

    public TimeSpan Timeout { get; set; }

    public Guid CorrelationId { get; set; }

    public Operation Status { get; set; } = Operation.UNKNOWN;

    public int GlobalProgress { get; set; } = 0;

    public int DownloadProgress { get; set; } = 0;

    public string? SubComponentName { get; set; } = null;

    public int? SubComponentSize { get; set; } = null;

    /// <summary>
    /// Every terminal status counts, success included; UNKNOWN (the start value) and any other Operation value mean
    /// the installation is still running.
    /// </summary>
    public bool Finished =>
        this.Status is
            Operation.FINISH_SUCCESS or
            Operation.FINISH_ERROR or
            Operation.FINISH_DOWNLOAD_FAILED or
            Operation.FINISH_ERROR_TIMEOUT_METADATA or
            Operation.FINISH_ERROR_METADATA;

    /// <summary>
    /// Same set as Finished minus FINISH_SUCCESS, so FinishedWithError being true always
    /// implies Finished is true.
    /// </summary>
    public bool FinishedWithError =>
        this.Status is
            Operation.FINISH_ERROR or
            Operation.FINISH_DOWNLOAD_FAILED or
            Operation.FINISH_ERROR_TIMEOUT_METADATA or
            Operation.FINISH_ERROR_METADATA;
}
