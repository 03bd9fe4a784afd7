/*
 * Immutable event reporting a change in an installation's state. The base record carries the
 * correlation id, and this record adds the operation's correlation id, status, main and sub
 * component modules, progress, timeout and an optional download progress. All values are set once
 * in the constructor and exposed through get-only properties, and ToString and PrintMembers write
 * every one of them out in the record's text form.
 */
using System;
using System.Text;

using InstallationDomain.Akka.Features.Installation.DTO;
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Installation.Messages.Events;

[Serializable]
public record InstallationStatusChanged
: MessageIdentifiable<Guid>
{
    /// <summary>
    /// TOPIC equals the type name, so renaming the record also changes this string.
    /// </summary>
    public static readonly string TOPIC = nameof(InstallationStatusChanged);

    private readonly string _operationCorrelationId;
    private readonly InstallationStatus _status;
    private readonly ComponentModule _mainComponentModule;
    private readonly ComponentModule _subComponentModule;
    private readonly TimeSpan _timeout;
    private readonly int _progress;
    private readonly DownloadProgress _downloadProgress;

    /// <summary>
    /// No argument is checked, so null modules, a null operation id or any progress value, negative
    /// included, are stored as given; downloadProgress is null when omitted.
    /// </summary>
    public InstallationStatusChanged(Guid correlationId, string operationCorrelationId, InstallationStatus status, ComponentModule mainComponentModule, ComponentModule subComponentModule, int progress, TimeSpan timeout, DownloadProgress downloadProgress = null)
    : base(correlationId)
    {
        _operationCorrelationId = operationCorrelationId;
        _status = status;
        _mainComponentModule = mainComponentModule;
        _subComponentModule = subComponentModule;
        _timeout = timeout;
        _progress = progress;
        _downloadProgress = downloadProgress;
    }

    public string OperationCorrelationId
    {
        get
        {
            return _operationCorrelationId;
        }
    }

    public InstallationStatus Status
    {
        get
        {
            return _status;
        }
    }

    public ComponentModule MainComponentModule
    {
        get
        {
            return _mainComponentModule;
        }
    }

    public ComponentModule SubComponentModule
    {
        get
        {
            return _subComponentModule;
        }
    }

    public TimeSpan Timeout
    {
        get
        {
            return _timeout;
        }
    }

    public int Progress
    {
        get
        {
            return _progress;
        }
    }
    public DownloadProgress DownloadProgress
    {
        get
        {
            return _downloadProgress;
        }
    }

    /// <summary>
    /// Produces "InstallationStatusChanged { &lt;members&gt; }"; PrintMembers here always returns
    /// true, so a space is always written before the closing brace.
    /// </summary>
    public override string ToString()
    {
        StringBuilder stringBuilder = new();
        _ = stringBuilder.Append($"{nameof(InstallationStatusChanged)}");
        _ = stringBuilder.Append($" {{ ");
        if (PrintMembers(stringBuilder))
        {
            _ = stringBuilder.Append($" ");
        }
        _ = stringBuilder.Append('}');

        return stringBuilder.ToString();
    }

    protected override bool PrintMembers(StringBuilder builder)
    {
        // The base record's members come first, and the comma separating them from this record's
        // members is written only when the base reports that it wrote something.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }
        // Null reference values such as SubComponentModule or DownloadProgress go through
        // StringBuilder.Append(object), which writes nothing for null, leaving for example
        // "DownloadProgress = " with an empty value.
        builder.Append("OperationCorrelationId = "); builder.Append(OperationCorrelationId); builder.Append(", "); builder.Append("Status = "); builder.Append(Status); builder.Append(", "); builder.Append("MainComponentModule = "); builder.Append(MainComponentModule); builder.Append(", "); builder.Append("SubComponentModule = "); builder.Append(SubComponentModule); builder.Append(", "); builder.Append("Timeout = "); builder.Append(Timeout.ToString()); builder.Append(", "); builder.Append("Progress = "); builder.Append(Progress.ToString()); builder.Append(", "); builder.Append("DownloadProgress = "); builder.Append(_downloadProgress);
        return true;
    }
}
