namespace SelreDor.UI.Components.Modals;
public sealed class ModalService
{
    private TaskCompletionSource<bool> _tcs;

    /// <summary>
    /// The task completes only when SetResult is called; with no subscribed container it stays
    /// pending.
    /// </summary>
    public Task<bool> ShowAsync(ShowModalArgs args)
    {
        // The caller's continuation runs after the closing dialog is hidden, so it may show the next one.
        this._tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        this.OnShowModal?.Invoke(args);
        return this._tcs.Task;
    }

    internal event Action<ShowModalArgs>? OnShowModal;

    /// <summary>
    /// Completing the same source a second time throws InvalidOperationException.
    /// </summary>
    internal void SetResult(bool result) => this._tcs?.SetResult(result);
}
