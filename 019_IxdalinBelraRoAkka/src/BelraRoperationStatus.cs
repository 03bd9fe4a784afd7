/*
 * Lists the states an operation can report. Each carries a Success flag alongside the value, name
 * and description held by EnumerationWithDescription. The private constructor fixes the set at the
 * eight static fields.
 */
using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka;

public class BelraRoperationStatus : EnumerationWithDescription
{
    private BelraRoperationStatus(int value, string name, bool success, string description)
        : base(value, name, description)
    {
        Success = ObjectExtensions.ThrowIfNull(success);
    }

    /// <summary>
    /// True for STARTED, DOWNLOADING, INSTALLING and FINISHED_SUCCESS; false for UNKNOWN and for
    /// every FINISHED_ state except FINISHED_SUCCESS.
    /// </summary>
    public bool Success { get; }

    public static readonly BelraRoperationStatus UNKNOWN = new(0, nameof(UNKNOWN), false, "Unknown Status");

    public static readonly BelraRoperationStatus STARTED = new(1, nameof(STARTED), true,
        "Confirmation that the request is received.");

    public static readonly BelraRoperationStatus DOWNLOADING = new(2, nameof(DOWNLOADING), true,
        "Required dependencies are being downloaded.");

    public static readonly BelraRoperationStatus INSTALLING = new(3, nameof(INSTALLING), true,
        "Software is being installed.");

    public static readonly BelraRoperationStatus FINISHED_SUCCESS = new(4, nameof(FINISHED_SUCCESS), true,
        "Operation is completed successfully.");

    public static readonly BelraRoperationStatus FINISHED_REJECTED = new(5, nameof(FINISHED_REJECTED), false,
        "Operation is rejected.");

    public static readonly BelraRoperationStatus FINISHED_ERROR = new(6, nameof(FINISHED_ERROR), false,
        "Operation is completed with errors.");

    /// <summary>
    /// Counted as unsuccessful even though the operation completed, so callers testing Success
    /// treat warnings like errors.
    /// </summary>
    public static readonly BelraRoperationStatus FINISHED_WARNING = new(7, nameof(FINISHED_WARNING), false,
        "Operation is completed with warnings.");
}
