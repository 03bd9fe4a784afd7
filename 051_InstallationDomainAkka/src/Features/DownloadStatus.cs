/*
 * Defines a closed set of download outcomes as an enumeration, where each entry pairs an integer
 * value and name with a Success flag that only SUCCESS sets to true.
 */
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;

namespace InstallationDomain.Akka.Features;

public sealed class DownloadStatus : Enumeration {
    private DownloadStatus(int value, string name, bool success) : base(value, name) 
        => Success = success.ThrowIfNull(nameof(success));

    public bool Success { get; }

    public static readonly DownloadStatus UNKNOWN = new(0, nameof(UNKNOWN), false);
    public static readonly DownloadStatus SUCCESS = new(1, nameof(SUCCESS), true);
    public static readonly DownloadStatus CANCELLED = new(2, nameof(CANCELLED), false);
}
