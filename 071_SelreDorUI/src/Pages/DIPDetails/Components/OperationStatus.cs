/*
 * Smart-enum of generic operation statuses built on Enumeration. Each instance pairs a value and a
 * name, passed to the base, with a notification type and a fixed English message. The explicit
 * conversion collapses the detailed Operation values into these five instances.
 */
using Ixdalin.Foundation;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Resources;
using SelreDor.UI.ViewModels.EventNotifier;

namespace SelreDor.UI.Pages.DIPDetails.Components;

/// <summary>
/// Represents a generic status of the operation.
/// </summary>
public sealed class OperationStatus : Enumeration
{
    /// <summary>
    /// Instances made through this public constructor leave Message null and Notification at its
    /// default value.
    /// </summary>
    public OperationStatus() { }

    public static readonly OperationStatus STARTED = new(1, "STARTED", NotificationType.INFO, "Operation Started.");
    public static readonly OperationStatus INSTALLING = new(2, "INSTALLING", NotificationType.INFO, "Installation in progress.");
    public static readonly OperationStatus FINISHED_SUCCESS = new(3, "FINISHED_SUCCESS", NotificationType.SUCCESS, "Finished successfully.");
    public static readonly OperationStatus FINISHED_ERROR = new(4, "FINISHED_ERROR", NotificationType.ERROR, "Finished with errors.");
    public static readonly OperationStatus UNKNOWN = new(5, "UNKNOWN", NotificationType.INFO, "Unknown Status");

    /// <summary>
    /// Private, so the five static fields are the only fully populated instances.
    /// </summary>
    private OperationStatus(int value, string name, NotificationType notification, string message) : base(value, name)
    {
        Notification = notification;
        Message = message;
    }

    public NotificationType Notification { get; }
    public string Message { get; }

    /// <summary>
    /// Only four operations map directly. DOWNLOADING, FINISH_DOWNLOAD_FAILED, FINISH_ERROR_METADATA and
    /// FINISH_ERROR_TIMEOUT_METADATA all become UNKNOWN, with INFO type.
    /// </summary>
    public static explicit operator OperationStatus(Operation status)
    {
        return status switch
        {
            Operation.STARTED => STARTED,
            Operation.INSTALLING => INSTALLING,
            Operation.FINISH_SUCCESS => FINISHED_SUCCESS,
            Operation.FINISH_ERROR => FINISHED_ERROR,
            _ => UNKNOWN
        };
    }
}
