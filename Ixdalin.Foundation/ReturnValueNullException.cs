namespace Ixdalin.Foundation;

/// <summary>
/// Thrown where a call gave null instead of a value.
/// </summary>
[Serializable]
public class ReturnValueNullException : Exception
{
    public ReturnValueNullException() : base("The return value is null.")
    {
    }

    public ReturnValueNullException(string message) : base(message)
    {
    }
}
