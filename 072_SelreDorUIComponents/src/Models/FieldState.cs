namespace SelreDor.UI.Components.Models;

/// <summary>
/// The value of one form field with the messages shown under it. Setting a different value raises
/// ValueChanged. The first value (given to the constructor, or else the first one set) is the one the
/// field starts from: Changed compares against it and ResetAll goes back to it.
/// </summary>
public sealed class FieldState<T>
{
    private T _value;
    private T _initialValue;
    private bool _hasInitialValue;

    public FieldState()
    {
    }

    public FieldState(T value)
    {
        _value = _initialValue = value;
        _hasInitialValue = true;
    }

    public event EventHandler<T>? ValueChanged;

    public T Value
    {
        get => _value;
        set
        {
            if (EqualityComparer<T>.Default.Equals(_value, value))
                return;

            if (!_hasInitialValue)
            {
                _initialValue = value;
                _hasInitialValue = true;
            }

            _value = value;
            ValueChanged?.Invoke(this, value);
        }
    }

    public string? ErrorMessage { get; set; }

    public string? InfoMessage { get; set; }

    public bool Changed => !EqualityComparer<T>.Default.Equals(_value, _initialValue);

    public void ClearError() => ErrorMessage = null;

    public void ResetAll()
    {
        Value = _initialValue;
        ErrorMessage = null;
        InfoMessage = null;
    }
}
