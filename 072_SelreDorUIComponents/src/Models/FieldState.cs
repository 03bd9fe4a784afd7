namespace SelreDor.UI.Components.Models;

/// <summary>
/// The value of one form field with the messages shown under it. Setting a different value raises
/// ValueChanged.
/// </summary>
public sealed class FieldState<T>
{
    private T _value;

    public FieldState()
    {
    }

    public FieldState(T value) => _value = value;

    public event EventHandler<T>? ValueChanged;

    public T Value
    {
        get => _value;
        set
        {
            if (EqualityComparer<T>.Default.Equals(_value, value))
                return;

            _value = value;
            ValueChanged?.Invoke(this, value);
        }
    }

    public string? ErrorMessage { get; set; }

    public string? InfoMessage { get; set; }

    public void ClearError() => ErrorMessage = null;
}
