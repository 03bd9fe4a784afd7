/*
 * Page model for the error page that the exception handler re-executes; it exposes a request id
 * for display.
 */
namespace SelreDor.UI.ViewModels;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

/// <summary>
/// No-store caching keeps error responses out of browser and proxy caches.
/// </summary>
[ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
[IgnoreAntiforgeryToken]
public class Error : PageModel
{
    private readonly ILogger<Error> logger;
    
    public Error(ILogger<Error> logger)
    {
        this.logger = logger;
    }
    
    public string? RequestId { get; set; }
    public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);

    public void OnGet()
    {
        // Prefers the current Activity's id and falls back to HttpContext.TraceIdentifier when no
        // activity is running.
        RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier;
    }
}
