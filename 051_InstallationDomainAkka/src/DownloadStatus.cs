/*
 * Two download outcomes, Success valued 0 and Cancelled valued 1. The public constructor also
 * allows other values.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka; 

public class DownloadStatus : Enumeration {
    public static readonly DownloadStatus Success = new(0, "Success");
    public static readonly DownloadStatus Cancelled = new(1, "Cancelled");

    public DownloadStatus(int value, string name) : base(value, name) { }
}
