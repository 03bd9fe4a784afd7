/*
 * Closes the application by starting PowerShell to force-kill, with /F, every running msedge.exe
 * process.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace SelreDor.UI.Pages.Index.Services.Platforms.Windows;

[ExcludeFromCodeCoverage]
internal sealed class CloseEdgeService : ICloseAppService
{
    public void Close()
    {
        Process.Start("powershell", "taskkill /IM msedge.exe /F");
    }
}
