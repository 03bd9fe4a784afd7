/*
 * Looks up a process by id, giving false instead of an exception when the lookup fails.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Diagnostics;

public static class ProcessHelper
{
    /// <summary>
    /// False when no process runs under that id.
    /// </summary>
    public static bool TryGetProcessById(int processId, [NotNullWhen(true)] out Process? process)
    {
        // Only ArgumentException and InvalidOperationException become false; any other exception
        // still propagates to the caller.
        try
        {
            process = Process.GetProcessById(processId);
            return true;
        }
        catch (Exception e) when (e is ArgumentException or InvalidOperationException)
        {
            process = null;
            return false;
        }
    }
}
