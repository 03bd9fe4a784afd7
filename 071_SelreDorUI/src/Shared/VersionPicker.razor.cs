/*
 * Dropdown that picks one key from Options, where each value is a path shown as a tooltip. Setting
 * Options selects the highest key in string order and expands that key's path. Choosing an option
 * updates the tooltip and raises OnSelectionChanged with the key. After the first render, a .NET
 * object reference goes to the script InitVersionPicker so that script can close the list through
 * HideVersionPicker. Dispose releases that reference. Paths on mapped drives are resolved to their
 * network share through WNetGetConnection.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Components.Icons;
using System.Linq;
using SelreDor.UI.Components.Tooltips;
using SelreDor.UI.Resources;

namespace SelreDor.UI.Shared;

public partial class VersionPicker : ComponentBase, IDisposable
{
    private bool _showOptions;
    private string _selectedOption;
    private string _tooltipText;
    private Dictionary<string, string> _options = [];
    private DotNetObjectReference<VersionPicker> _reference;

    [Inject] private IOptions<AutoUpdateOptions> AutoUpdateOptions { get; set; }
    [Inject] private IJSRuntime JS { get; set; }

    [Parameter, EditorRequired] public string Id { get; set; }
    [Parameter, EditorRequired]
    public Dictionary<string, string> Options
    {
        get => _options;
        set
        {
            // Blazor reassigns parameters on every parent render. Comparing contents first keeps
            // the user's current choice unless the entries really changed.
            if (AreEqual(_options, value)) return;

            _options = value;
            // Keys sort as strings, not version numbers, so between "1.9" and "1.10" the first is
            // chosen, because '9' sorts after '1'.
            _selectedOption = _options.OrderByDescending(x => x.Key).First().Key;
            _tooltipText = ExpandFullPath(_options.OrderByDescending(x => x.Key).First().Value);
        }
    }
    [Parameter, EditorRequired] public EventCallback<string> OnSelectionChanged { get; set; }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once, so only one object reference is created and handed to the script.
        if (!firstRender) return;

        _reference = DotNetObjectReference.Create(this);

        await JS.InvokeVoidAsync("InitVersionPicker", Id, _reference);
    }


    [JSInvokable]
    public Task<bool> HideVersionPicker()
    {
        _showOptions = false;

        // Script calls this method outside Blazor's render flow, so the re-render is queued
        // through InvokeAsync. The call is not awaited.
        InvokeAsync(StateHasChanged);

        return Task.FromResult(true);
    }

    private void ToggleDropdown() => _showOptions = !_showOptions;

    private async Task SelectOption(string option)
    {
        _selectedOption = option;
        _showOptions = false;
        _tooltipText = ExpandFullPath(Options[option]);

        await OnSelectionChanged.InvokeAsync(option);
    }

    /// <summary>
    /// Builds a short label. Paths under the auto-update folder become the online-repository text.
    /// A single entry under a drive root stays whole. Otherwise the middle folders collapse, so
    /// "C:\a\b\c" becomes "C:\[...]\c" and "\\srv\share\x\y" becomes "\\srv\[...]\y".
    /// </summary>
    private string TruncateFullPath(string input)
    {
        if (input.StartsWith(Path.GetFullPath(AutoUpdateOptions.Value.Path)))
            return VersionPickerResource.ONLINE_REPOSITORY;

        var expanded = ExpandFullPath(input);
        // Matches only an entry directly under a drive letter, such as "C:\tools". A mapped drive
        // has already become a UNC path at this point, so it will not match.
        const string pattern = @"^[A-Z]:\\[^\\]+$";

        if (Regex.IsMatch(expanded, pattern))
            return expanded;

        const string pattern2 = @"(\\\\[^\\]+\\|[A-Z]:\\)(?:[^\\]+\\)*([^\\]+)$";
        const string replacement = @"$1[...]\$2";

        return Regex.Replace(expanded, pattern2, replacement);
    }
    private string ExpandFullPath(string input)
    {
        if (input.StartsWith(Path.GetFullPath(AutoUpdateOptions.Value.Path)))
            return VersionPickerResource.ONLINE_REPOSITORY;

        // UNC paths are already network paths and need no lookup.
        if (input.StartsWith(@"\\"))
            return input;

        var sb = new StringBuilder(512);
        var size = sb.Capacity;

        // Passes only the drive part, for example "Z:" from "Z:\pkg\v1". A non-zero result, such
        // as for a drive that is not mapped, leaves the input unchanged.
        if (WNetGetConnection(input[..(input.IndexOf(':') + 1)], sb, ref size) != 0)
            return input;

        // If Z: maps to \\srv\share, then "Z:\pkg\v1" becomes "\\srv\share\pkg\v1".
        return $"{sb}\\{input[(input.IndexOf(':') + 2)..]}";
    }

    [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPWStr)] string localName, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder remoteName, ref int length);

    /// <summary>
    /// The counts must match and every key of the first dictionary must map to an equal value in
    /// the second. With equal counts, this covers every key.
    /// </summary>
    private static bool AreEqual<TKey, TValue>(Dictionary<TKey, TValue> dict1, Dictionary<TKey, TValue> dict2) where TValue : IEquatable<TValue>
    {
        if (dict1.Count != dict2.Count) return false;

        foreach (var kvp in dict1)
            if (dict2.TryGetValue(kvp.Key, out var value) && value.Equals(kvp.Value)) continue;
            else return false;

        return true;
    }

    protected virtual void Dispose(bool disposing)
    {
        // Only explicit disposal releases the reference. If the circuit is already disconnected,
        // the failure is ignored.
        if (!disposing) return;

        try { _reference?.Dispose(); }
        catch (JSDisconnectedException) { }
    }

    public void Dispose()
    {
        Dispose(true);

        GC.SuppressFinalize(this);
    }
}
